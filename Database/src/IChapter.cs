namespace Calculation.Database
{
	/// <summary>
	/// Marks a chapter that stands for a kind of objects of its own (a chapter of the constructor),
	/// as opposed to its sub-chapters.
	/// </summary>
	public interface IChapter
	{
	}
}
