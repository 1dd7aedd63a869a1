using System.Data;
using System.Data.Common;

namespace CalculationServer
{
    /// <summary>
    /// A schema table read from a connection, kept by the updater under its collection name.
    /// </summary>
    internal class DBSchema
    {
        public DataTable Schema { get; set; }

        public DbConnection Connection { get; set; }

        public string Name { get; set; }
    }
}
