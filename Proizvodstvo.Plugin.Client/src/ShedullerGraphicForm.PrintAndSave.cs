/*
 * Prints or previews the schedule grid, shows an info dialog and saves the schedule. Print briefly
 * reshapes the grid for output: it hides the Time.O and Completed.O columns, attaches a row filter
 * and narrows the row source to the selected rows. It then builds a landscape A4 document and
 * afterwards restores the saved row source, detaches the filter, shows the columns again and
 * refreshes. Save persists either the schedule's PSchedule or the schedule with its cached content
 * row, between a message-service lock and a structure-update lock that a finally block releases.
 */
using Calculation.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Database;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using Alneza;
using DevExpress.XtraEditors;
using GanttChart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Proizvodstvo.Plugin.Server;
using DevExpress.LookAndFeel;
using Calculation.Database.Service;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Proizvodstvo.Plugin.Client.Shedule;
namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, Calculation.Database.Interfaces.ICustomCreateReports, ICustomCreateDocuments
    {
        private void Print(bool print)
        {
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.Columns["Time.O"].Visible = false;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.Columns["Completed.O"].Visible = false;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.CustomRowFilter += ColumnView_CustomRowFilter;
            DBObjectList lv = new DBObjectList();
            DBObjectList sp = grid.RowSource;
            // Negative handles here mark group rows. If any selected handle is a group row, only
            // the child rows gathered under the group rows are printed, and plain selected rows
            // are ignored.
            int[] selectedRowHandles = ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.GetSelectedRows();
            bool haveless14 = false;
            if (selectedRowHandles != null && selectedRowHandles.Length > 0)
            {
                foreach (int i in selectedRowHandles)
                {
                    if (i < 0)
                    {
                        haveless14 = true;
                        DBObjectList expandItems = new DBObjectList();
                        getChildRows(((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView as DevExpress.XtraGrid.Views.Grid.GridView, i, expandItems);
                        lv.AddRange(expandItems);
                    }
                }

                // With no group row selected, each selected handle is mapped to the DBObject bound
                // to it.
                if (!haveless14)
                {
                    foreach (int i in selectedRowHandles)
                    {
                        DBObject row = (((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).GetRow(i) as DBObject;
                        lv.Add(row);
                    }
                }
            }

            // When nothing is selected, lv stays empty and the full row source is printed
            // unchanged.
            if (lv.Count > 0)
                this.grid.RowSource = lv;
            var printSystem = new DevExpress.XtraPrinting.PrintingSystem();
            var link = new DevExpress.XtraPrinting.PrintableComponentLink(printSystem);
            link.Component = (DevExpress.XtraPrinting.IPrintable)this.grid.Grid.Grid;
            link.Landscape = true;
            link.PaperKind = System.Drawing.Printing.PaperKind.A4;
            link.Margins = new System.Drawing.Printing.Margins(50, 50, 20, 20);
            // The document is built now, while the grid is still in its print shape, so the
            // restore steps at the end do not change it.
            link.CreateDocument();
            if (print)
            {
                link.PrintDlg();
                link.Dispose();
                printSystem.Dispose();
            }
            else
            {
                // The preview opens at 100% scale and is non-modal; the printing system is handed
                // to the preview form rather than disposed here.
                printSystem.Document.ScaleFactor = 1f;
                DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx frm = new DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx();
                frm.PrintingSystem = printSystem;
                frm.Show();
            }

            // Puts back the row source captured before the selected rows replaced it.
            this.grid.RowSource = sp;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.CustomRowFilter -= ColumnView_CustomRowFilter;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.Columns["Time.O"].Visible = true;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.Columns["Completed.O"].Visible = true;
            ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.RefreshData();
        }

        /// <summary>
        /// Attached only while Print runs. It hides rows that are not in visiblePrintRows, but when
        /// visiblePrintRows is empty every row stays visible.
        /// </summary>
        private void ColumnView_CustomRowFilter(object sender, DevExpress.XtraGrid.Views.Base.RowFilterEventArgs e)
        {
            int row = ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.GetRowHandle(e.ListSourceRow);
            object obj = ((IxsafenDXTreeGridView)this.grid.Grid.Grid).ColumnView.GetRow(row);
            // Marks the row as decided by this handler, so the view's own filter is not applied to
            // it.
            e.Handled = true;
            e.Visible = (visiblePrintRows.Count == 0 || visiblePrintRows.Contains(obj));
        }

        public void ShedullerInfo()
        {
            // Fills the SO field of the dialog's row with the text of so, and passes the PSchedule
            // row as a second object when one exists.
            FormDialog dialogByName = DialogManager.Instance.GetDialogByName("ShedullerInfo", false);
            ((dynamic)dialogByName.UserControl.Row).SO = so.GetAsText();
            ObjectBaseList objectBaseList1 = new ObjectBaseList();
            objectBaseList1.Add(dialogByName.UserControl.Row);
            if (sd.PSchedule != null)
                objectBaseList1.Add(sd.PSchedule.Row);
            dialogByName.SetObjects(objectBaseList1);
            dialogByName.ShowDialog();
        }

        public void Save(bool updateChart = true, bool update = true)
        {
            // Both locks are taken before the try and released in reverse order in finally, so an
            // exception from saving or redrawing still unlocks both.
            DBMessagesService.Lock(false);
            LockUpdateStructure();
            try
            {
                if (sd.PSchedule != null)
                    sd.PSchedule.Save();
                else
                {
                    // Without a PSchedule, the schedule and its cached content row are saved
                    // separately, and the row is then marked unchanged.
                    sd.Save();
                    sd.DBCache.ContentObjectRow.Save(false);
                    sd.DBCache.ContentObjectRow.Changed = false;
                }
                UpdateCaption();
                // updateChart and update let callers skip redrawing the chart or refreshing the
                // form.
                if (updateChart)
                    UpdateChart(false, true, null);
                if (update)
                {
                    this.Refresh();
                }
            }
            finally
            {
                UnLockUpdateStructure(true);
                DBMessagesService.Unlock();
            }
        }
    }
}
