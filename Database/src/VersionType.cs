namespace Calculation.Database
{
	/// <summary>
	/// Version kind of an object: the base (actual) version or a copy of it.
	/// </summary>
	public enum VersionType
	{
		No = 0,
		BaseVersion = 1,
		Base = 1,
		baseVersion = 1,
		First = 1,
		Actual = 1,
		New = 1,
		CloneVersion = 2,
		Clone = 2,
		cloneVersion = 2,
		Version = 2
	}
}
