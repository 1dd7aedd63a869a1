using System.Collections.Generic;
using Calculation.Interfaces;

namespace CalculationServer.Services
{
    /// <summary>
    /// Этот класс реализует интерфейс IServerQueryService,
    /// в нем сохраняются последние запросы, пришедшие на сервер. 
    /// Запись запроса хранится в классе QueryLogData
    /// </summary>
    internal class ServerQueryService : ServerService, IServerQueryService
    {
        /// <summary>
        /// In-memory log of recent queries, about a thousand entries, oldest first.
        /// </summary>
        List<QueryLogData> bag = new List<QueryLogData>(1000);
        static ServerQueryService instance = null;
        static readonly object instanceLock = new object();
        internal static ServerQueryService Instance
        {
            get
            {
                // Lazy creation under a lock, so concurrent first calls share one
                // instance.
                lock (instanceLock)
                {
                    if (instance == null) instance = new ServerQueryService();
                    return instance;
                }
            }
        }

        public List<QueryLogData> GetQueryLog()
        {
            // Returns a copy taken under the lock, so it is not read while queries are added.
            lock (bag)
            {
                return new List<QueryLogData>(bag);
            }
        }

        public void RemoveQuery(QueryLogData data)
        {
            lock (bag)
            {
                bag.Remove(data);
            }
        }

        public QueryLogData AddQuery()
        {
            QueryLogData data = new QueryLogData();
            lock (bag)
            {
                // The check runs before the add, so the list can reach 1001 entries.
                if (bag.Count > 1000)
                {
                    bag.RemoveAt(0);
                }
                bag.Add(data);
            }
            return data;
        }

    }
}
