namespace Calculation.Database
{
	/// <summary>
	/// The links or child objects of a content row changed.
	/// </summary>
	public delegate void ObjectStructureChangedEventHandler(object sender, StructureChangedEventArgs e);
}
