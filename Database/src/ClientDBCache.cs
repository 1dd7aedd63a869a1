namespace Calculation.Database
{
	/// <summary>
	/// The object cache of a client connector.
	/// </summary>
	public class ClientDBCache : DBCache
	{
		public ClientDBCache(int rowId)
			: base(rowId)
		{
		}
	}
}
