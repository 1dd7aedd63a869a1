using System;

namespace Calculation.Database
{
	/// <summary>
	/// Flags of a link that are not saved in the database.
	/// </summary>
	[Flags]
	public enum LinkFlagsTemp
	{
		Normal = 0,
		Temp = 1,
		TempOwner = 1,
		ImportedTemp = 2,
		NOT_FIND_FOR_IMPORT = 4,
		ReplacedChildRow = 8,
		Removed = 16,
		Deleted = 32,
		Updated = 64,
		LinkUpdated = 64,
		SetNewParent = 128,
		NeedReset = 256,
		LinkFlagClear = 512,
		NotModifyed = 1024
	}
}
