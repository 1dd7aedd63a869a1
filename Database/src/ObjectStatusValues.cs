using System;

namespace Calculation.Database
{
	/// <summary>
	/// State bits of a DBObject, packed into one short (DBObject.objectStatus starts at 1: AutoLoad).
	/// </summary>
	[Flags]
	public enum ObjectStatusValues : short
	{
		DBObject_AutoLoad = 1,
		DBObject_IsChanged = 2,
		DBObject_ChangeTime = 4,
		DBObject_IsNew = 8,
		DBObject_Deleted = 16,
		DBObject_CaptionMode = 32,
		DBObject_DebugProperty = 64,
		DBObject_AllowEditing = 128,
		DBObject_DisableEditing = 256,
		Row_ChildRowsLoaded = 512,
		Row_LinksLoaded = 1024,
		Row_MainProductLoaded = 2048
	}
}
