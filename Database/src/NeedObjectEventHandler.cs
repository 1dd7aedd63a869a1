namespace Calculation.Database
{
	/// <summary>
	/// An object needs another object it refers to.
	/// </summary>
	public delegate void NeedObjectEventHandler(object sender, NeedObjectEventArgs e);
}
