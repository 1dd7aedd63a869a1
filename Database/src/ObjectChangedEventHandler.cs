namespace Calculation.Database
{
	/// <summary>
	/// A cached object of a content row changed.
	/// </summary>
	public delegate void ObjectChangedEventHandler(object sender, ObjectChangedEventArgs e);
}
