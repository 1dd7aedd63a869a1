namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// UI service that creates an object.
	/// </summary>
	public interface ICreateObjectService
	{
		ObjectBase CreateObject(ObjectBase obj, bool save, bool checkout);
		ObjectBase CreateObject(BaseChapter chapter, bool checkout);
	}
}
