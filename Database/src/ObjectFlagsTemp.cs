using System;

namespace Calculation.Database
{
	/// <summary>
	/// Flags of an object that live only in memory and are never saved.
	/// </summary>
	[Flags]
	public enum ObjectFlagsTemp
	{
		Normal = 0,
		Loaded = 1,
		ChildsLoaded = 2,
		Commiting = 4,
		NotLoadAllTimes = 8,
		IsNew = 16,
		ImportedTemp = 32,
		NOT_USED_IN_IMPORT = 32,
		TempDeleted = 64,
		Del = 64,
		Recalculated = 128,
		Processed = 128,
		NeedReset = 256,
		ofFreezed = 512,
		IsOperation = 1024,
		STARTEND = 2048,
		DURATION = 4096,
		UpdateTable = 8192,
		RabMestoNorma = 16384,
		InSpecObject = 32768,
		FromLinks = 65536,
		Link = 65536,
		Error2 = 131072,
		EnforceClone = 262144
	}
}
