/*
 * Lets the Solid Edge importer handle an object only in the production part and only when its top
 * parent is marked as Solid Edge.
 */
using Calculation.Database;
using Calculation.Service;
using DevExpress.XtraEditors;
using Service;
using System;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class DObjectImportFromSolidEdgeToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Either FileType or FileType1 may carry "SolidEdge"; ImporterFromSolidEdge sets
            // FileType on the tree root it builds.
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "SolidEdge" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "SolidEdge");
        }
    }
}
