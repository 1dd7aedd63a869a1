namespace Calculation.Database
{
    /// <summary>
    /// The object cache shared by all sessions of the server.
    /// </summary>
    public class ServerDBCache : DBCache
    {
        private static ServerDBCache current;

        public ServerDBCache(int rowId)
            : base(rowId)
        {
            ServerCache = true;
            current = this;
        }

        /// <summary>
        /// Number of entries (objects, products and link lists) held by the server cache.
        /// </summary>
        public static int CacheSize
        {
            get
            {
                if (current == null)
                    return 0;
                return current.Objects.Count + current.Products.Count + current.Links.Count;
            }
        }
    }
}
