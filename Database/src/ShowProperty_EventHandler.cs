namespace Calculation.Database
{
	/// <summary>
	/// Asks whether a property is shown and whether it is read-only.
	/// </summary>
	public delegate void ShowProperty_EventHandler(object sender, ShowProperty_EventArgs e);
}
