using Calculation.Service;
using Calculation.Forms.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Hands a DObject tree made by an importer to the import window or, when the options say so, straight to the import helper.
    /// </summary>
    public class ImporterBase
    {
        protected void Import(DObject top)
        {
            if (ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(top, null, false);
            else
                new DObjectImportHelper().Import(top, true, true);
        }
    }
}
