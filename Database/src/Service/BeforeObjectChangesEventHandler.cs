namespace Calculation.Database.Service
{
	/// <summary>
	/// Objects are about to change; a handler may cancel.
	/// </summary>
	public delegate void BeforeObjectChangesEventHandler(object sender, BeforeObjectChangesEventArgs e);
}
