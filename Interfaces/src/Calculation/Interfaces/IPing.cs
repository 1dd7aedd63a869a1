/*
 * Checks an IP string within a timeout and returns a bool.
 */
namespace Calculation.Interfaces
{
	public interface IPing
	{
		bool Ping(string ip, int timeout);
	}
}
