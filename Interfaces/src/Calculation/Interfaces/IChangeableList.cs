/*
 * Single parameterless OnChanged callback that a list exposes for change notification.
 */
namespace Calculation.Interfaces
{
	public interface IChangeableList
	{
		void OnChanged();
	}
}
