namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Server service that keeps the files of file properties.
	/// </summary>
	public interface IFilePropertyService
	{
		string CreateClone(RemoteObject property, int parentId);
		byte[] LoadFile(RemoteObject property, int parentId);
		void SaveFile(byte[] stream, RemoteObject property, int parentId);
	}
}
