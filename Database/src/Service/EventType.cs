namespace Calculation.Database.Service
{
	/// <summary>
	/// Script event a formula or script method handles.
	/// </summary>
	public enum EventType
	{
		Formula = 0,
		FormulaCreate = 1,
		CreationObject = 2,
		BeforeCreate = 3,
		BeforeCreateObject = 3,
		AfterCreate = 4,
		AfterCreateObject = 4,
		BeforeSave = 5,
		BeforeSaveObject = 5,
		AfterSave = 6,
		AfterSaveObject = 6,
		BeforeDelete = 7,
		BeforeDeleteObject = 7,
		AfterDelete = 8,
		AfterDeleteObject = 8,
		BeforeCheckIn = 9,
		AfterCheckIn = 10,
		BeforeCalculate = 11,
		AfterCalculate = 12,
		Commit = 13,
		CommitObject = 13,
		BeforeSaveLink = 14,
		AfterSaveLink = 15,
		BeforeDeleteLink = 16,
		AfterDeleteLink = 17
	}
}
