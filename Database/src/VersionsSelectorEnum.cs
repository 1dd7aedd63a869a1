namespace Calculation.Database
{
	/// <summary>
	/// Which versions a chapter view shows.
	/// </summary>
	public enum VersionsSelectorEnum
	{
		ShowBaseVersions = 0,
		BaseVersion = 0,
		ActualVersion = 1,
		NonActualVersion = 2
	}
}
