using System.Collections.Generic;
using Calculation.Interfaces;

namespace Calculation.Database.Service
{
    /// <summary>
    /// A lazily created singleton holding recent queries. The lazy creation is locked.
    /// </summary>
    class ClientQueryService : IServerQueryService
    {
        List<QueryLogData> bag = new List<QueryLogData>(1000);
        static ClientQueryService instance;
        static readonly object instanceLock = new object();
        internal static ClientQueryService Instance
        {
            get { lock (instanceLock) { if (instance == null) instance = new ClientQueryService(); return instance; } }
        } 
        public List<QueryLogData> GetQueryLog()
        {
            // Returns a copy taken under the lock, so callers can enumerate it safely
            // alongside concurrent AddQuery and RemoveQuery calls.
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
                // Only one entry is removed per add, once the list holds more than 1000. The list
                // is therefore kept at no more than 1001 entries, with the oldest dropped first.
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
