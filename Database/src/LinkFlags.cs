using System;

namespace Calculation.Database
{
	/// <summary>
	/// Stored flags of a link.
	/// </summary>
	[Flags]
	public enum LinkFlags
	{
		Normal = 0,
		Virtual = 1,
		Deleted = 2,
		Delete = 2,
		Hidden = 4,
		MarkDeleted = 8,
		Imported = 16,
		Import = 16,
		AddByImport = 16,
		ImportChanged = 32,
		Dublicate = 64,
		ChildRoot = 128,
		NotExistProps = 256,
		HasPrototype = 512,
		End = 1024,
		fNormirovanie = 2048,
		TempDeleted = 4096,
		NeedReset = 8192,
		Flag2 = 16384,
		TempInserted = 32768,
		Broken = 65536,
		UseOwnPosition = 131072,
		UpdateTable = 262144,
		System = 524288,
		SyncLink = 1048576,
		Readonly = 2097152,
		PURCHASING = 4194304,
		Outside = 8388608,
		NotDeleted = 16777216,
		LinkFlagTempHistory = 33554432,
		CloneIndependently = 67108864,
		Calculate = 134217728
	}
}
