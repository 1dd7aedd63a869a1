using System;

namespace Calculation.Database
{
	/// <summary>
	/// Flags of one property value. The low byte is saved with the value; the higher bits are kept in memory only.
	/// </summary>
	[Flags]
	public enum PropertyFlags
	{
		Normal = 0,
		None = 0,
		DEFAULT = 0,
		ManualChanged = 1,
		Edit = 1,
		Edited = 1,
		EditForUsers = 1,
		ManualChangedTemp = 2,
		ChangedTemp = 4,
		Changed = 4,
		PropertyChanged = 4,
		WasChanged = 4,
		Modified = 4,
		CheckPropChanged = 4,
		ImportChanged = 8,
		Imported = 8,
		Import = 8,
		Selected = 16,
		Checked = 16,
		ValueNotFound = 32,
		SaveSeparately = 64,
		Property = 128,
		PropertyFromCode = 128,
		Own = 128,
		System = 128,
		ReadOnly = 256,
		Readonly = 256,
		Require = 512,
		pfRequired = 512,
		IsOption = 1024,
		LoadChildLinks = 2048,
		OrientateForBlock = 4096,
		ToUpdate = 8192,
		ObjectAndListViewUpdated = 8192,
		Temporary = 16384,
		DontSave = 16384,
		Loaded = 32768,
		Start = 65536,
		Extra = 131072,
		Calculate = 262144
	}
}
