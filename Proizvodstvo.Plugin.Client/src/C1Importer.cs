using Calculation.Database.Interfaces;
using Calculation.Forms.Import;
using Calculation.Service;
using Proizvodstvo.Plugin.Client.Import;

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
            // a package 1C sends is imported into rows by the import handler its file type picks, and kept in the journal
            connector.AddMethod("ImportFrom1C", obj =>
            {
                new DObjectImportHelper().Import(obj, true, false);
                return new DObject();
            });
            connector.AddMethod("ImportZakazSpecification", obj =>
            {
                new ImporterFrom1CZakazSpecification().Import(obj, true, false);
                return new DObject();
            });
        }
    }
}
