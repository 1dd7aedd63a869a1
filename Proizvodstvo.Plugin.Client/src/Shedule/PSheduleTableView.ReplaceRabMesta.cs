/*
 * Lets the user move selected schedule rows to another work place and manages rows' membership in
 * the plan. ReplaceRabMesta offers work places related to the first selected row's one, then
 * appends every non-completed selected row after the last row already under the chosen place.
 * GetLastRowWithParentSortIndex supplies the starting sort index for that append.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using System.Xml.Serialization;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Timers;


namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        private void ReplaceRabMesta()
        {
            // Chart redraws stay suspended during the whole reassignment; the finally block
            // resumes them even if selection or reassignment throws.
            Form.LockUpdateChart();
            try
            {
                if (grid.Selected.Count > 0)
                {
                    Row rabMesto = ((dynamic)grid.Selected.First).RabMesto;
                    ObjectBaseList list = null;
                    // Candidates share the first row's group code; when that code is empty, they
                    // are the work places of the same section instead.
                    if (((dynamic)rabMesto).RabMestoGroupCode != "")
                        list = new ObjectBaseList(sd.RabMesta.Where(x => x.Value.RabMestoGroupCode == ((dynamic)rabMesto).RabMestoGroupCode).Select(x => x.Value.Row).ToList());
                    else
                        list = new ObjectBaseList(sd.RabMesta.Where(x => x.Value.Uchastok == ((dynamic)rabMesto).Uchastok).Select(x => x.Value.Row).ToList());
                    rabMesto = API.SelectObject(list, "") as Row;
                    if (rabMesto != null)
                    {
                        int last = GetLastRowWithParentSortIndex(rabMesto);
                        foreach (Row row in grid.Selected)
                        {
                            if (!((dynamic)row).Completed)
                            {
                                // Sort indexes continue after the existing rows: with last at 5
                                // and three selected rows, one completed, the others get 6 and 7.
                                last++;
                                ReplaceRabMesto(row, rabMesto, last);
                            }
                        }
                    }
                    UpdateSortIndexes(rabMesto);
                    grid.Refresh();
                }

            }
            finally
            {
                Form.UnLockUpdateChart();
            }
        }
        /// <summary>
        /// перенести строки из плана в планирование
        /// </summary>
        public void ExcludeFromPlane(Row docPlaneRow)
        {
            // Only rows with a parent and not yet completed are moved; they are removed from the
            // schedule and then added back.
            if (docPlaneRow.ParentObjId != 0 && docPlaneRow.ParentObject != null && !((dynamic)docPlaneRow).Completed)
            {
                sd.PSchedule.RemoveDocPlaneRow(docPlaneRow, true);
                sd.PSchedule.AddDocPlaneRow(docPlaneRow, true, true);
                ((dynamic)docPlaneRow).OperStatus = 1;
            }
        }
        public int GetLastRowWithParentSortIndex(Row rabMesto)
        {
            Row row = ((dynamic)tableView).GetLastRowWithParent(rabMesto);
            if(row!=null)
                return ((dynamic)row).SortIndex;
            // With no row under the work place, numbering starts from 0, so the first appended row
            // gets 1.
            return 0;
        }

    }
}
