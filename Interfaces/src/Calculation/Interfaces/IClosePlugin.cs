/*
 * Lets a plugin be told to close through one parameterless call.
 */
namespace Calculation.Interfaces
{
	public interface IClosePlugin
	{
		void ClosePlugin();
	}
}
