namespace Calculation.Database
{
	/// <summary>
	/// View indexes with a fixed meaning, given to chapters made only to show objects in a grid.
	/// </summary>
	public enum KnownChapterViewIndexes
	{
		ObjectsAsList = 0
	}
}
