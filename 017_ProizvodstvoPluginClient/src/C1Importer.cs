using Calculation.Database.Interfaces;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Binds the 1C imports of the plugin to the program's ERP connector.
    /// </summary>
    public class C1Importer
    {
        private IERPConnector connector;

        public void Init(IERPConnector connector)
        {
            this.connector = connector;
        }
    }
}
