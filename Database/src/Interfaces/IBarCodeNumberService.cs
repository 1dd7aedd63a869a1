namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Server service that stores the bar codes of objects.
	/// </summary>
	public interface IBarCodeNumberService
	{
		string SaveBarCode(DBObject obj, bool ignoreExisted, bool createNew);
	}
}
