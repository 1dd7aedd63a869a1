namespace Calculation.Database.Service
{
	/// <summary>
	/// Objects have changed.
	/// </summary>
	public delegate void AfterObjectChangesEventHandler(object sender, AfterObjectChangesEventArgs e);
}
