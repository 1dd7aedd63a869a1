/*
 * Replaces the material of the first selected row's batch. It looks up the batch's own link to
 * that material's product, asks the batch to replace it, and then redraws the selected rows that
 * share that batch. Nothing happens if the batch, the material or the link is missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        private void ReplaceMaterial()
        {
            dynamic selectedRow = grid.Selected.First as Row;

            Link link = null;
            if (selectedRow.IzdPartia != null && selectedRow.Material != null)
            {
                link = (selectedRow.IzdPartia as Row).OwnLinks
                    .FindByChildRowId(selectedRow.Material.ProductId).First;
            }

            if (link != null)
            {
                Row linkRow = selectedRow.IzdPartia.ReplaceMaterial(link);
                // A null result skips the per-row updates, but the grid is refreshed either way.
                if (linkRow != null)
                {
                    List<DBObject> partiaRows = grid.Selected
                        .Where(x => ((dynamic)x).IzdPartia == selectedRow.IzdPartia)
                        .ToList();
                    foreach (DBObject partiaRow in partiaRows)
                    {
                        ((dynamic)tableView).UpdateRow1(partiaRow as Row);
                    }
                    grid.Refresh();
                }
                else grid.Refresh();
            }
        }
    }
}
