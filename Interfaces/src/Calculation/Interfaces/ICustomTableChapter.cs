/*
 * Two read-only flags a chapter reports: whether it is custom and whether its flags are saved.
 */
namespace Calculation.Interfaces
{
	public interface ICustomTableChapter
	{
		bool IsCustom { get; }
		bool SaveFlags { get; }
	}
}
