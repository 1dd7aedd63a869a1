/*
 * Filters rows for cloning by their TechProcess link and matches a database object to a row's
 * operation.
 */
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Database.Service;
using Controls;
using Service;
using Proizvodstvo.Plugin.Server;
using Calculation.Database.Interfaces;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper : CloneHelper
    {
        public override bool CheckCloneRow(Row row)
        {
            // A row qualifies only when the Max-type lookup of TechProcess yields a non-null
            // value.
            return TryGetLinkOrDefaultValue(row, GetPropVariants.PropColTypes.Max,"TechProcess")!=null;
        }

        private static bool IsSameOperation(Row row, DBObject x)
        {
            // Dynamic typing resolves OperType, NomerOper and TechProcess at run time, so both
            // objects need these members.
            dynamic item = x;
            dynamic source = row;
            // A match also requires the item's TechProcess to link through ParentTechProcess to
            // the source's TechProcess.
            return item.OperType == source.OperType
                && item.NomerOper == source.NomerOper
                && item.TechProcess != null
                && item.TechProcess.GetLinkValue("ParentTechProcess") == source.TechProcess.ObjectId;
        }
    }
}
