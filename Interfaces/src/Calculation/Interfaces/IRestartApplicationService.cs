/*
 * Restarts the application and returns a bool.
 */
namespace Calculation.Interfaces
{
	public interface IRestartApplicationService
	{
		bool Restart();
	}
}
