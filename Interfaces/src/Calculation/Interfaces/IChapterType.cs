/*
 * Exposes a read-only chapter type string for an object.
 */
namespace Calculation.Interfaces
{
	public interface IChapterType
	{
		string ChapterType { get; }
	}
}
