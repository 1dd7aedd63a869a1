namespace Calculation.Database
{
	/// <summary>
	/// An object is to be loaded.
	/// </summary>
	public delegate void LoadObjectEventHandler(object sender, LoadObjectEventArgs e);
}
