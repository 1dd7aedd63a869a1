using System.Collections.Generic;

namespace Calculation.Interfaces
{
	/// <summary>
	/// Log of the recent queries of a client or of the server.
	/// </summary>
	public interface IServerQueryService
	{
		List<QueryLogData> GetQueryLog();
		void RemoveQuery(QueryLogData data);
		QueryLogData AddQuery();
	}
}
