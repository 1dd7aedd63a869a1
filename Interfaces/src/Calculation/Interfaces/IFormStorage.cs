/*
 * Save and Load calls that each take a control passed as object.
 */
namespace Calculation.Interfaces
{
	public interface IFormStorage
	{
		void Save(object control);
		void Load(object control);
	}
}
