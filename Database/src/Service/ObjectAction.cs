namespace Calculation.Database.Service
{
	/// <summary>
	/// Action on objects announced through MessagesService.
	/// </summary>
	public enum ObjectAction
	{
		None = 0,
		Save = 1,
		ModifyLinks = 2,
		Lock = 3,
		CheckIn = 4,
		CheckOut = 5,
		UndoCheckOut = 6,
		Undo = 6,
		Get = 7
	}
}
