using System;
using Calculation.Forms;
using Calculation.Database;
using Calculation.Service;
using Calculation.Forms.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class ImporterFromGARVAREN
    {
        public void Import(DObject obj, bool createRow, bool open)
        {
            // A FileType of "GARVAREN" or "1C" is imported as is; any other object is wrapped under a
            // new root.
            DObject dObj = new DObject();
            if (Convert.ToString(obj.GetValue("FileType")) == "GARVAREN" ||
                Convert.ToString(obj.GetValue("FileType")) == "1C")
                dObj = obj;
            else
            {
                dObj.SetValue("FileType", "GARVAREN");
                dObj.AddChild(obj);
            }
            // Hidden levels force a direct import with no review window.
            if (obj.HasValue("Hided"))//если загружается состав со скрытыми уровнями некоторых компонентов, окно не открывается
                open = false;

            // Always retagged so the import is picked up by the "GARVARENIzdelieSostav" handler.
            dObj.SetValue("FileType", "GARVARENIzdelieSostav");

            if (open && ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(dObj, null, createRow);
            else
                new DObjectImportHelper().Import(dObj, createRow, true);
        }
    }


}
