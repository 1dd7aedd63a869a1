/*
 * Prepares a source object for specification import and then runs the import either through the
 * import window or directly. Any source not typed "GARVAREN" or "1C" is wrapped in a new parent.
 * The object that ends up as the root always gets FileType "GARVARENZakazSpecification".
 */
using System;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Forms.Import;
using System.Data;
using Calculation.Service;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;



namespace Proizvodstvo.Plugin.Client.Import
{
    public class ImporterFromGARVARENZakazSpecification
    {
        public void Import(DObject obj, bool createRow, bool open)
        {
            
            
            DObject newobj = new DObject();
            
            // Sources that are not "GARVAREN" or "1C" are wrapped in a new parent so the FileType
            // override lands on the wrapper, not on the source object.
            if (Convert.ToString(obj.GetValue("FileType")) != "GARVAREN" && Convert.ToString(obj.GetValue("FileType")) != "1C")
            {
                newobj.SetValue("FileType", "GARVAREN");
                newobj.AddChild(obj);
            }else
                newobj = obj;
            // For "GARVAREN" or "1C" sources, newobj is the source itself, so its own FileType is
            // overwritten here.
            newobj.SetValue("FileType", "GARVARENZakazSpecification");
            // The mere presence of "Hided" suppresses the window, whatever the caller passed in
            // open.
            if (obj.HasValue("Hided"))
                open = false;
            // The window opens only when the caller allows it and the plugin option
            // ShowImportWindow is on. Otherwise the helper imports without it.
            if (open && ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(newobj, null, createRow);
            else
                new DObjectImportHelper().Import(newobj, createRow, true);
        }
    }
}
