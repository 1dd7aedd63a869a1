namespace Calculation.Database.Service
{
	/// <summary>
	/// An action on an object has been done.
	/// </summary>
	public delegate void AfterDBObjectActionEventHandler(object sender, AfterDBObjectActionEventArgs e);
}
