/*
 * Unless its FileType is already "1C", the object is wrapped under a new root. The root is then
 * retagged and imported, through the import form when requested and enabled, otherwise directly.
 */
using System;
using Calculation.Service;
using Calculation.Forms.Import;
using Calculation.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class ImporterFrom1CZakazSpecification
    {
        public void Import(DObject obj, bool createRow, bool open)
        {
            DObject dObj = new DObject();
            if (Convert.ToString(obj.GetValue("FileType")) == "1C")
                dObj = obj;
            else
            {
                dObj.SetValue("FileType", "1C");
                dObj.AddChild(obj);
            }
            // When obj was already "1C", this retags the caller's own object.
            dObj.SetValue("FileType", "1CZakazSpecification");

            if (open && ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(dObj, null, createRow);
            else
                new DObjectImportHelper().Import(dObj, createRow, true);
        }
    }
}
