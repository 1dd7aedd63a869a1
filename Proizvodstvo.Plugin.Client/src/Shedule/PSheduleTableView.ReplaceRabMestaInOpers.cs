/*
 * Moves schedule rows onto a different work place. ReplaceRabMestaInOpers offers the work places
 * that share the first selected row's group code, or its Uchastok when that code is empty. It then
 * hands every selected row that is not completed to ReplaceRabMestoInOper, numbering them after
 * the target's last row. ReplaceRabMesto applies a single reassignment to one row and saves it
 * only when AutoSave is on.
 */
using System.Collections.Concurrent;
using System.Linq;
using Calculation.Database;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    /// <summary>
    /// Расчет назначения
    /// </summary>
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        /// <summary>
        /// Назначить выбранные виды работ на выбранное РМ
        /// </summary>
        private void ReplaceRabMesto(dynamic docPlaneRow, Row newRabMesto, int sortIndex)
        {
            docPlaneRow.RabMesto = newRabMesto;
            docPlaneRow.SortIndex = sortIndex;
            docPlaneRow.ItemIndex = 0;
            // Flags RabMesto so that both object and list views refresh.
            docPlaneRow.SetPropertyFlag("RabMesto", Calculation.Database.PropertyFlags.ObjectAndListViewUpdated);
            SetCalculated(docPlaneRow);
            ExcludeFromPlane(docPlaneRow);
            if (AutoSave)
                docPlaneRow.Save(false);
        }

        /// <summary>
        /// Назначить выбранные работы другому РМ той же группы
        /// </summary>
        private void ReplaceRabMestaInOpers()
        {
            Form.LockUpdateChart();
            try
            {
                if (grid.Selected.Count > 0)
                {
                    dynamic rabMesto = ((dynamic)grid.Selected.First).RabMesto;
                    // The first selected row decides the candidate filter, so a mixed selection is
                    // filtered by that row's group alone.
                    var rabMestaList = new ObjectBaseList(sd.RabMesta.Where(x => rabMesto.RabMestoGroupCode != "" ? x.Value.RabMestoGroupCode == rabMesto.RabMestoGroupCode : x.Value.Uchastok == rabMesto.Uchastok).Select(x => x.Value.Row).ToList());

                    // A null result leaves the rows unchanged, but the grid is still refreshed.
                    rabMesto = Calculation.Database.API.SelectObject(rabMestaList, "") as Row;
                    if (rabMesto != null)
                    {
                        var rowIndex = GetLastRowWithParentSortIndex(rabMesto);
                        foreach (dynamic row in grid.Selected)
                        {
                            if (!row.Completed)
                            {
                                // The index is incremented first, so if the last index is 5, rows
                                // get 6, 7 and so on.
                                rowIndex++;
                                ReplaceRabMestoInOper(row, row.Oper, rabMesto, rowIndex);
                            }
                        }
                    }
                    grid.Refresh();
                }
            }
            finally
            {
                // Runs even on exceptions, so the chart never stays locked.
                Form.UnLockUpdateChart();
            }
        }
    }
}
