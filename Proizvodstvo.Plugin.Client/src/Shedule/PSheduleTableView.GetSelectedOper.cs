/*
 * Resolves the one selected grid row to its POper by walking down a hierarchy: the order is found
 * by ObjectId, then its item by ObjectId, then the batch and operation by comparing their Row with
 * the row's fields.
 */
using System.Windows.Forms;
using Service;
using Calculation.Controls;
using Calculation.Database;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using OfficeOpenXml;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        public POper GetSelectedOper()
        {
            // With no rows or several rows selected, the method returns null rather than choosing
            // one.
            if (grid.Selected.Count == 1)
            {

                // The row is dynamic, so the members read below are bound at runtime.
                dynamic row = grid.Selected.First;

                if (row.Zakaz != null)
                {
                    PZakaz zak = sd.FindZakaz(row.Zakaz.ObjectId);
                    if (zak != null)
                    {
                        if (row.Izdelie != null)
                        {
                            PIzdelie izd = zak.FindIzdelie(row.Izdelie.ObjectId);
                            if (izd != null)
                            {
                                if (row.IzdPartia != null)
                                {
                                    // Batches and operations are matched by comparing Row with ==,
                                    // not by ObjectId.
                                    PIzdPartia izdp = izd.Partias.Find(x => x.Row == row.IzdPartia);
                                    if (izdp != null)
                                    {
                                        if (row.Oper != null)
                                        {
                                            POper oper = izdp.Opers.Find(x => x.Row == row.Oper);
                                            if (oper != null)
                                                return oper;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A null field or failed lookup at any level ends here with null.
            return null;
        }
    }
}
