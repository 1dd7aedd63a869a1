namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Value object that is told the type of the property holding it.
	/// </summary>
	public interface IPropertyObject
	{
		PropertyType PropertyType { get; set; }
	}
}
