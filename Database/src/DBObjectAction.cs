namespace Calculation.Database
{
	/// <summary>
	/// What happened to an object, as reported by DBMessagesService and DBObjectActionObject.
	/// </summary>
	public enum DBObjectAction
	{
		Changed = 0,
		Update = 0,
		Edit = 0,
		Created = 1,
		Inserted = 2,
		Insert = 2,
		InsertWithId = 3,
		Deleted = 4,
		Delete = 4,
		Remove = 4,
		Save = 5,
		CheckIn = 6,
		CheckOut = 7
	}
}
