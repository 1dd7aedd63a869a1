using System;
using Calculation.Service;
using Calculation.Database;
using Service;
using Calculation.Forms.Import;
using Calculation.Forms;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Import handler for product compositions tagged "GARVARENIzdelieSostav"; uses the base CAD import
    /// unchanged.
    /// </summary>
    public class DObjectImportFromGARVARENIzdelieToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Applies only inside the production part, and only when the root's FileType or
            // FileType1 is "GARVARENIzdelieSostav".
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart &&
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "GARVARENIzdelieSostav" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "GARVARENIzdelieSostav");
        }

        public override void Import(Task task, Row row, DObject obj)
        {
            base.Import(task, row, obj);
        }
    }
}
