/*
 * Backup calls that return a string, one taking three flags and the other taking a folder path and
 * a flag.
 */
namespace Calculation.Interfaces
{
	public interface IBackUpService
	{
		string BackUp(bool force,bool all,bool hided);

		string BackUp(string folder,bool all);
	}
}
