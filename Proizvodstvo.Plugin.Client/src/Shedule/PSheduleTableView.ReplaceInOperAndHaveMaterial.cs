/*
 * Moves a planned operation to a new work place and marks selected schedule rows as having or
 * lacking material. ReplaceRabMestoInOper updates the plan row, then the operation's calculated
 * norm, then the plan row's POperTime entries, while chart updates are locked. HaveMaterial copies
 * each change from the schedule's child row back to the grid row and refreshes the grid.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Service;
using DevExpress.XtraPrinting.Native;
using Proizvodstvo.ObjectTypes;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        void ReplaceRabMestoInOper(Row docPlaneRow, Row oper, Row newRabMesto, int sortIndex)
        {
            // Nothing changes unless the operation has a calculated norm, so the plan row and the
            // norm always stay consistent.
            if (oper != null && ((object)oper as Oper).RabMestoNormaCalculated != null)
            {
                ((dynamic)docPlaneRow).RabMesto = newRabMesto;
                ((dynamic)docPlaneRow).SortIndex = sortIndex;
                ((dynamic)docPlaneRow).ItemIndex = 0;
                ((IElementWithProperties)docPlaneRow).SetPropertyFlag("RabMesto", PropertyFlags.Modified);
                // Each row is flagged Modified before the optional save, so the change is tracked
                // even when AutoSave is off.
                if (AutoSave) ((DBObject)docPlaneRow).Save(false);

                ((dynamic)((object)oper as Oper).RabMestoNormaCalculated).RabMesto = newRabMesto;
                ((IElementWithProperties)((object)oper as Oper).RabMestoNormaCalculated).SetPropertyFlag("RabMesto", PropertyFlags.Modified);
                if (AutoSave) ((DBObject)((object)oper as Oper).RabMestoNormaCalculated).Save(false);

                ExcludeFromPlane(docPlaneRow);
                Form.LockUpdateChart();
                if (((DBObject)docPlaneRow).Tag is List<POperTime>)
                {
                    // The loop walks a copy, so the Tag list may change while RabMesto is set
                    // without breaking enumeration.
                    List<POperTime> tmpListPOperTime = new List<POperTime>((List<POperTime>)((DBObject)docPlaneRow).Tag);
                    foreach (POperTime ptime in tmpListPOperTime)
                    {
                        ptime.RabMesto = newRabMesto;
                    }
                }
                Form.UnLockUpdateChart();
            }
        }

        void HaveMaterial(bool have)
        {
            Form.LockUpdateChart();
            try
            {
                string com = "Нет материала";
                foreach (Row selectedRow in grid.Selected)
                {
                    // Takes the first child row with the same Oper; selected rows with no match
                    // are skipped.
                    dynamic findedRow = ((List<DBObject>)((DBWrapper)sd.PSchedule).Row.ChildRows).Find(x => ((dynamic)x).Oper == ((dynamic)selectedRow).Oper);
                    if (findedRow != null)
                    {
                        if (have)
                        {
                            // Only the marker text is cleared, so a comment typed by a user
                            // survives.
                            if (findedRow.Comment == com)
                                findedRow.Comment = "";
                            findedRow.StartAfter = IxsafenDateTime.MinValue;
                        }
                        else
                        {
                            findedRow.Comment = com;
                            // Sets StartAfter twenty years before MaxTime, which holds the
                            // operation back in practice.
                            findedRow.StartAfter = IxsafenDateTime.MaxTime.AddYears(-20);
                        }


                        ((dynamic)selectedRow).CommentSchedulle = findedRow.Comment;
                        ((dynamic)selectedRow).Comment = findedRow.Comment;

                        CommentSchedulle(selectedRow);
                    }
                }
                ;
                grid.Refresh();
            }
            finally
            {
                // The finally block makes sure the chart is unlocked even if a row update throws.
                Form.UnLockUpdateChart();
            }
        }
    }
}
