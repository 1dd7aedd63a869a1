namespace Calculation.Database
{
	/// <summary>
	/// Which store an object lives in: the working database or the one of deleted objects.
	/// </summary>
	public enum ObjectType
	{
		Normal = 0,
		None = 0,
		Row = 0,
		Version = 0,
		Object = 0,
		Custom = 0,
		Original = 0,
		User = 0,
		Unknown = 0,
		Price = 0,
		Empty = 0,
		DBObject = 0,
		Chapter = 0,
		Regular = 0,
		Common = 0,
		NO = 0,
		Template = 0,
		Real = 2,  // neither store: the links card adds the Virtual links to a Real object's
		AllVersions = 0,
		otActiveVersion = 0,
		Virtual = 0,
		TabelRow = 0,
		Profile = 0,
		Plugin = 0,
		NotValid = 0,
		Normative = 0,
		Forum = 0,
		Container = 0,
		Calculation = 0,
		BaseProperty = 0,
		Actual = 0,
		Deleted = 1,
		BaseRow = 1,
		DeletedOnly = 1,
		ForDelete = 1
	}
}
