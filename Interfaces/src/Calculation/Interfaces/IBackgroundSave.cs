/*
 * Read-only flag an object exposes to say whether it is saved in the background.
 */
namespace Calculation.Interfaces
{
	public interface IBackgroundSave
	{
		bool SaveBackGround { get;}
	}
}
