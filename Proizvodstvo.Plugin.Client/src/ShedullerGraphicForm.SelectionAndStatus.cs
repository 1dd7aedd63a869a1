/*
 * Reads the current selection from whichever view the form's Mode shows (Gantt chart, grid table,
 * document-plane table or order tree) and turns it into scheduled operations, operation time
 * pieces or assemblies. Status uses these helpers to set each command's Visible, Enabled and
 * Checked state; it gives pTableView the first chance and passes unknown names to the base class.
 * Closing asks to save when the cached content row is changed, and after closing the form empties
 * and disposes the chart and closes the editor windows bound to it. ChangeStatus applies a
 * completion or calculation status to chart elements picked by selection or by the timeline point,
 * while chart and structure updates are locked. getChildRows gathers every data row under a grid
 * group row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Calculation;
using Calculation.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using DevExpress.XtraGrid.Views.Grid;

using Proizvodstvo.Plugin.Editor;


namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, Calculation.Controls.Interfaces.ICustomCreateDocuments
    {
        /// <summary>
        /// Collects the distinct operations behind the selected items of the view the current Mode
        /// shows. All and Chart read the Gantt main selection, Table reads the grid selection, and
        /// ZakazTree reads the tree's single selected operation. In DocPlanes, or any other mode,
        /// the list comes back empty. Items whose Tag is not a POperTime are skipped. Example:
        /// three selected bars, two of which are pieces of the same operation, give two entries.
        /// </summary>
        private List<POper> GetSelectedOpers()
        {
            List<POper> ret = new List<POper>();
            if (Mode == Mode.All || Mode == Mode.Chart)
            {
                foreach (GanttChart.Element e in ganttChartControl.MainSelected)
                {
                    POperTime pt = e.Tag as POperTime;
                    // Several time pieces of one operation can be selected together; the Contains
                    // check keeps that operation in the list only once. The check is a linear
                    // search, so the cost grows with the square of the selection size.
                    if (pt != null && !ret.Contains(pt.POper)) ret.Add(pt.POper);
                }
            }
            if (Mode == Mode.Table)
            {
                foreach (var e in grid.Selected)
                {
                    POperTime pt = e.Tag as POperTime;
                    if (pt != null && !ret.Contains(pt.POper)) ret.Add(pt.POper);
                }
            }
            if (Mode == Mode.ZakazTree)
            {
                // The tree gives one operation, which is added only when one is selected.
                var treeOper = zakazsView.ZakazsTree.SelectedOper;
                if (treeOper != null) ret.Add(treeOper);
            }
            return ret;
        }

        /// <summary>
        /// Returns one operation only when the active view has exactly one usable selection, and
        /// null otherwise. In the chart and the grid, a selection of zero or of two or more items
        /// gives null, as does an item whose Tag is not a POperTime. DocPlanes asks pTableView, and
        /// ZakazTree takes the tree's selection, which may itself be null. Mode holds one value at
        /// a time, so at most one branch assigns ret.
        /// </summary>
        private POper GetSelectedOper()
        {
            POper ret = null;
            if (Mode == Mode.All || Mode == Mode.Chart)
            {
                // The type test on Tag comes before the cast, so a selected element that holds
                // something else yields null instead of throwing. A null ganttChartControl also
                // yields null.
                POperTime pt = ganttChartControl != null && ganttChartControl.MainSelected.Count == 1 && ganttChartControl.MainSelected[0].Tag is POperTime ? ganttChartControl.MainSelected[0].Tag as POperTime : null;
                if (pt != null)
                {
                    ret = pt.POper;
                }
            }
            if (Mode == Mode.Table)
            {
                // A grid that is not yet created leaves ret null instead of throwing.
                if(grid != null)
                {
                    if (grid.Selected.Count == 1 && grid.Selected[0].Tag is POperTime)
                    {
                        ret = (grid.Selected[0].Tag as POperTime).POper;
                    }
                }
            }
            if (Mode == Mode.DocPlanes)
            {
                if(pTableView != null)
                {
                    ret = pTableView.GetSelectedOper();
                }
            }
            if (Mode == Mode.ZakazTree)
            {
                ret = zakazsView.ZakazsTree.SelectedOper;
            }
            return ret;
        }
        /// <summary>
        /// Returns every selected POperTime in the chart modes or in Table mode, with no duplicate
        /// removal, since each selected element carries its own time piece. DocPlanes, ZakazTree
        /// and any other mode give an empty list, even though GetSelectedOperTime does consult
        /// pTableView.
        /// </summary>
        private List<POperTime> GetSelectedOperTimes()
        {
            List<POperTime> ret = new List<POperTime>();
            if (Mode == Mode.All || Mode == Mode.Chart)
            {
                foreach (GanttChart.Element e in ganttChartControl.MainSelected)
                {
                    if (e.Tag is POperTime) ret.Add(e.Tag as POperTime);
                }
            }
            if (Mode == Mode.Table)
            {
                foreach (var e in grid.Selected)
                {
                    if (e.Tag is POperTime) ret.Add(e.Tag as POperTime);
                }
            }
            return ret;
        }
        /// <summary>
        /// Single-selection counterpart of GetSelectedOperTimes. It gives null unless exactly one
        /// chart or grid item holding a POperTime is selected. In DocPlanes the answer comes
        /// straight from pTableView, and ZakazTree always gives null.
        /// </summary>
        private POperTime GetSelectedOperTime()
        {
            POperTime ret = null;
            if (Mode == Mode.All || Mode == Mode.Chart)
            {
                ret = ganttChartControl != null && ganttChartControl.MainSelected.Count == 1 && ganttChartControl.MainSelected[0].Tag is POperTime ? ganttChartControl.MainSelected[0].Tag as POperTime : null;
            }
            if (Mode == Mode.Table)
            {
                if (grid.Selected.Count == 1 && grid.Selected[0].Tag is POperTime) ret = grid.Selected[0].Tag as POperTime;
            }
            if (Mode == Mode.DocPlanes)
            {
                return pTableView.GetSelectedOperTime();
            }

            return ret;
        }
        /// <summary>
        /// Returns the assembly behind one selected chart group. This is checked only in Chart mode
        /// and not in All mode, so an assembly selected in All mode gives null. Two or more
        /// selected groups, or a group whose Tag is not a PSbor, also give null.
        /// </summary>
        private PSbor GetSelectedSbor()
        {
            PSbor ret = null;
            if (Mode == Mode.Chart)
            {
                ret = ganttChartControl != null && ganttChartControl.SelectedGroups.Count == 1 && ganttChartControl.SelectedGroups[0].Tag is PSbor ? ganttChartControl.SelectedGroups[0].Tag as PSbor : null;
            }
            return ret;
        }


        /// <summary>
        /// Called for each command to refresh its state; true means this form handled the command.
        /// The pTableView status is tried first, and a true result there wins over everything
        /// below. Most cases show a command only when the active document window is a
        /// ShedullerGraphicForm; the test accepts any such form, not just this one. Names not
        /// listed fall through to base.Status.
        /// </summary>
        public override bool Status(Calculation.Interfaces.ICommand sender)
        {
            // A disposed form claims no command, which keeps the checks below from touching a
            // chart that OnClosed has already disposed.
            if (IsDisposed) return false;
            if (pTableView != null)
            {
                bool ok = pTableView.Status(sender as Calculation.Controls.Command);
                if (ok) return ok;
            }
            switch (sender.CommandName)
            {
                case "Preview":
                    {
                        bool enabled;
                        bool visible;
                        // Preview and Print are offered only for the table view. Enabled simply
                        // follows Visible.
                        visible =  Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode == Mode.Table;
                        enabled = visible;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "Print":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode == Mode.Table;
                        enabled = visible;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "Save":
                    // Save only has its Enabled state changed, tied to ReadOnly; its visibility is
                    // left as the menu already has it.
                    sender.Enabled = !ReadOnly;
                    return true;
                // This group of commands is always enabled. Only visibility depends on the active
                // window, so when hidden they still report Enabled as true.
                case "Sheduller.Recalculate":
                case "ShedullerInfo":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerReloadData":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerNotAffected":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerChart":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        // The chart toolstrip is shown or hidden together with its command. Its
                        // result is used without a null check, so a toolstrip with exactly this
                        // name must exist.
                        var ts = form.FindToolStrip("ShedullerChart");
                        ts.Visible = visible;
                        return true;
                    }
                case "ShedullerViewChart":
                    // Checked is set before the shared block so the menu item shows which view is
                    // current.
                    sender.Checked = Mode == Mode.Chart;
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerViewZakaz":
                    // The order view counts as checked both in All mode and in ZakazTree mode.
                    sender.Checked = Mode == Mode.All || Mode == Mode.ZakazTree;
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerViewTable":
                    sender.Checked = Mode == Mode.Table;
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerWorkTime":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerViewDocPlanes":
                    sender.Checked = Mode == Mode.DocPlanes;
                    {
                        bool enabled;
                        bool visible;
                        // The document-plane view is offered only when a schedule is loaded and is
                        // not virtual. The null test on sd.PSchedule comes first, so IsVirtual is
                        // never read on a null schedule.
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && sd.PSchedule != null && !sd.PSchedule.IsVirtual;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "Sheduller.OperOptions":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "Sheduller.Materials":
                    {
                        bool enabled;
                        bool visible;
                        visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                        enabled = true;
                        sender.Enabled = enabled;
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerFind":
                    // Find is hidden in the Table and DocPlanes views.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerFilter":
                    // Filter is hidden in order mode (ZakazMode) and in DocPlanes. Its check mark
                    // shows whether a filter object is currently set.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && !ZakazMode && Mode != Mode.DocPlanes;
                    sender.Checked = filter != null;
                    return true;
                case "ShedullerCompleted":
                    // The four status-change commands that ChangeStatus serves are hidden in
                    // Table, ZakazTree and DocPlanes, which leaves them to the chart views.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerDisCompleted":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerCalculated":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerDisCalculated":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerSplitOper":
                    // Split is shown only when exactly one chart element is selected and its
                    // operation has a TSh greater than zero. This reads the chart selection even
                    // in Table mode. Example: a single selected bar whose operation has a TSh of 0
                    // keeps the command hidden.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm
                        && Mode != Mode.DocPlanes
                        && (ganttChartControl.MainSelected.Count == 1 && (ganttChartControl.MainSelected[0].Tag is POperTime) && (ganttChartControl.MainSelected[0].Tag as POperTime).POper != null
                        && (ganttChartControl.MainSelected[0].Tag as POperTime).POper.TSh > 0);
                    return true;
                case "ShedullerNotifyMessage":
                    // Start from whether the chart exists at all. The warning command is then
                    // hidden in ZakazTree and otherwise shown only when the single selected time
                    // piece has non-blank warning text.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl != null;
                    if (sender.Visible)
                    {
                        if (Mode == Mode.ZakazTree)
                        {
                            sender.Visible = false;
                        }
                        else
                        {
                            string msg = "";
                            POperTime pt = GetSelectedOperTime();
                            if (pt != null)
                            {
                                msg = GetWarnings(pt);
                            }
                            // Blank text, no selection, or a selection of two or more items
                            // (GetSelectedOperTime returns null) all hide the command. Example:
                            // one bar selected whose GetWarnings result is only whitespace keeps
                            // it hidden.
                            sender.Visible = !string.IsNullOrWhiteSpace(msg);
                        }
                    }
                    return true;
                case "ShedullerCard":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl != null;
                    if (sender.Visible)
                    {
                        if (Mode == Mode.ZakazTree)
                        {
                            sender.Visible = false;
                        }
                        else
                        {
                            // The card can be opened in three cases: for one selected time piece;
                            // outside Table mode, for one selected chart header; or, through the
                            // |= below, for one selected assembly group, which GetSelectedSbor
                            // finds only in Chart mode.
                            sender.Visible = GetSelectedOperTime() != null || (ganttChartControl != null && Mode != Mode.Table && ganttChartControl.SelectedHeaders.Count == 1);
                            sender.Visible |= GetSelectedSbor() != null;
                        }
                    }
                    return true;
                case "ShedullerOper":
                    {
                        // Shown whenever GetSelectedOper finds a single operation in the current
                        // view; the two cases below use the same test.
                        POper oper = GetSelectedOper();
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && oper != null;
                        return true;
                    }
                case "ShedullerIzdPartia":
                    {
                        POper oper = GetSelectedOper();
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && oper != null;
                        return true;
                    }
                case "ShedullerIzd":
                    {
                        POper oper = GetSelectedOper();
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && oper != null;
                        return true;
                    }
                case "ShedullerSubZakaz":
                    {
                        POper oper = GetSelectedOper();
                        // Also requires the operation's batch to belong to a sub-order.
                        // oper.Partia is dereferenced without a check, so any operation found here
                        // must have a batch.
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && oper != null && oper.Partia.PSubZakaz != null;
                        return true;
                    }
                case "ShedullerZakaz":
                    {
                        POper oper = GetSelectedOper();
                        // Because && binds tighter than ||, this reads as: an operation is
                        // selected, or exactly one header is selected while ZakazMode is on.
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && (oper != null || ganttChartControl.SelectedHeaders.Count == 1 && ZakazMode);
                        return true;
                    }
                case "ShedullerZakazEditor":
                    {
                        POper oper = GetSelectedOper();
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && (oper != null || ganttChartControl.SelectedHeaders.Count == 1 && ZakazMode);
                        return true;
                    }
                case "ShedullerIzdEditor":
                    {
                        POper oper = GetSelectedOper();
                        POperTime operTime = GetSelectedOperTime();
                        // Unlike the cases above, this always requires exactly one chart main
                        // selection, even for the header-in-ZakazMode alternative. It also uses
                        // the time piece from GetSelectedOperTime rather than the operation.
                        sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm  && ganttChartControl.MainSelected.Count == 1 &&
                            (operTime != null && operTime.POper != null || ganttChartControl.SelectedHeaders.Count == 1 && ZakazMode);
                        return true;
                    }
                case "ShedullerAddProstoi":
                    // Idle time and repair entries are offered only in Chart mode, and only while
                    // the chart reports a header under the timeline (HeaderOnLine).
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.HeaderOnLine != null && Mode == Mode.Chart && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "ShedullerAddRemont":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.HeaderOnLine != null && Mode == Mode.Chart && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes;
                    return true;
                case "Delete":
                    // Outside the chart views, Delete returns false without calling base.Status.
                    // Inside them it is visible and enabled only when the first selected element
                    // holds a POperTime; later elements are not checked.
                    if (Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.ZakazTree && Mode != Mode.DocPlanes)
                    {
                        sender.Visible = sender.Enabled = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.MainSelected.Count > 0 && ganttChartControl.MainSelected[0].Tag is POperTime;
                        return true;
                    }
                    return false;
                case "Refresh":
                    if (Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm)
                    {
                        // Refresh is always available while a scheduler window is active;
                        // otherwise false is returned without calling base.Status.
                        sender.Enabled = sender.Visible = true;
                        return true;
                    }
                    return false;
                case "ShedullerGo":
                    // The timeline navigation commands are hidden in the Table, DocPlanes and
                    // ZakazTree views.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.DocPlanes && Mode !=  Mode.ZakazTree;
                    return true;
                case "ShedullerSetCurrentTime":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.DocPlanes && Mode != Mode.ZakazTree;
                    return true;
                case "ShedullerGoNow":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.DocPlanes && Mode != Mode.ZakazTree;
                    return true;
                case "ShedullerGoDate":
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode != Mode.Table && Mode != Mode.DocPlanes && Mode != Mode.ZakazTree;
                    return true;
                case "ShedullerAddPlanes":
                    // Plans can be added for one or more selected headers in Chart mode.
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.SelectedHeaders.Count > 0 && Mode == Mode.Chart;
                    return true;
                case "ShedullerAddPodrazdPlanes":
                    {
                        bool visible = false;
                        // Requires exactly one selected header whose Tag is a Row of the chapter
                        // type Uchastok or Podrazd. The cast to BaseChapter throws if the row's
                        // ChapterElement is some other type.
                        if (Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.SelectedHeaders.Count == 1 && Mode == Mode.Chart)
                        {
                            GanttChart.Header h = ganttChartControl.SelectedHeaders[0];
                            Row row = h.Tag as Row;
                            if (row != null && ( ((BaseChapter)row.ChapterElement).Type == "Uchastok" || ((BaseChapter)row.ChapterElement).Type == "Podrazd"))
                            {
                                visible = true;
                            }
                        }
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerAddUchastokDocDayPlane":
                    {
                        bool visible = false;
                        if (Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && ganttChartControl.SelectedHeaders.Count == 1 && Mode == Mode.Chart)
                        {
                            GanttChart.Header h = ganttChartControl.SelectedHeaders[0];
                            Row row = h.Tag as Row;
                            // Same test as above, but only the Uchastok chapter type qualifies.
                            if (row != null && (((BaseChapter)row.ChapterElement).Type == "Uchastok"))
                            {
                                visible = true;
                            }
                        }
                        sender.Visible = visible;
                        return true;
                    }
                case "ShedullerShowCompleted":
                    // The check mark mirrors the form's ShowCompleted property.
                    sender.Checked = ShowCompleted;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                    return true;
                case "ShedullerShowEmptyRabMesta":
                    sender.Checked = ShowEmptyRabMesta;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm;
                    return true;
                case "ShedullerDefaultSort":
                    // DefaultSort and the new-plane option are shown only in DocPlanes. The
                    // new-plane check reflects the plugin-wide option rather than a setting of
                    // this form.
                    sender.Checked = DefaultSort;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode == Mode.DocPlanes;
                    return true;
                case "ShedullerNewDocPlane":
                    sender.Checked = ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm && Mode == Mode.DocPlanes;
                    return true;
            }
            return base.Status(sender);
        }

        /// <summary>
        /// Builds the caption from the stored text and adds "*" while Modified is true. Each
        /// property is set only when its value differs. The tooltip is refreshed only together with
        /// the tab text.
        /// </summary>
        void UpdateCaption()
        {
            String str = this.text;
            if (Modified) str = str + "*";
            if (this.Text != str) this.Text = str;
            if (this.TabText != str)
            {
                this.ToolTipText = str;
                this.TabText = str;
            }
        }

        /// <summary>
        /// True only when the loaded data, its cache's content row and that row's Changed flag are
        /// all present and set. A null sd or a missing row counts as unmodified.
        /// </summary>
        internal bool Modified
        {
            get
            {
                if (sd != null && sd.DBCache.ContentObjectRow != null && sd.DBCache.ContentObjectRow.Changed)
                {
                    return sd.DBCache.ContentObjectRow.Changed;
                }
                return false;
            }
        }

        /// <summary>
        /// With unsaved changes, Yes saves and lets the close go on, No closes without saving, and
        /// Cancel stops the close. The base handler runs afterwards, so it already sees e.Cancel.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (Modified)
            {
                DialogResult res = IxsafenMessageOld.ShowQuestion("Сохранить изменения?", MessageBoxButtons.YesNoCancel);
                if (res == DialogResult.Yes) Save(false, false);
                if (res == DialogResult.Cancel) e.Cancel = true;
            }
            base.OnClosing(e);
        }
        /// <summary>
        /// Runs after the base handler has closed the form. The chart's headers, series and groups
        /// and the local groups collection are cleared before the chart is disposed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ganttChartControl.Headers.Clear();
            ganttChartControl.Series.Clear();
            ganttChartControl.Groups.Clear();
            groups.Clear();
            ganttChartControl.Dispose();
            List<IxsafenToolWindow> list = ServiceManager.Instance.AllWindows;
            // Closes and disposes every editor window tied to this form. Walking the list from its
            // end keeps the remaining indices valid if closing a window removes it from
            // AllWindows.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Proizvodstvo.Plugin.Editor.PEditorForm pf = list[i] as Proizvodstvo.Plugin.Editor.PEditorForm;
                if (pf is Proizvodstvo.Plugin.Editor.PEditorForm && pf.ShedullerGraphicForm == this)
                {
                    pf.Close();
                    pf.Dispose();
                }
            }
        }

        /// <summary>
        /// Acts as a whitelist of commands allowed in this form's context menu; any name not listed
        /// gets false, and a disposed form gets false for all. Operation options are offered only
        /// while GetSelectedOpers finds at least one operation. Its result is never null, so the
        /// null test has no effect.
        /// </summary>
        public override bool CanShowInContextMenu(ICommand sender)
        {
            if (IsDisposed) return false;
            switch (sender.CommandName)
            {
                case "ShedullerCompleted":
                    return true;
                case "Delete":
                    return true;
                case "ShedullerDisCompleted":
                    return true;
                case "ShedullerCalculated":
                    return true;
                case "ShedullerDisCalculated":
                    return true;
                case "ShedullerNotifyMessage":
                    return true;
                case "Sheduller.OperOptions":
                    {
                        List<POper> p = GetSelectedOpers();
                        return p != null && p.Count > 0;
                    }
                case "ShedullerCard":
                    return true;
                case "ShedullerOper":
                    return true;
                case "ShedullerIzdPartia":
                    return true;
                case "ShedullerSubZakaz":
                    return true;
                case "ShedullerIzd":
                    return true;
                case "ShedullerZakaz":
                    return true;
                case "ShedullerIzdEditor":
                    return true;
                case "ShedullerZakazEditor":
                    return true;
                case "ShedullerSplitOper":
                    return true;
                case "ShedullerAddProstoi":
                    return true;
                case "ShedullerAddRemont":
                    return true;
                case "ShedullerGo":
                    return true;
                case "ShedullerGoNow":
                    return true;
                case "ShedullerSetCurrentTime":
                    return true;
                case "ShedullerGoDate":
                    return true;
                case "ShedullerAddPlanes":
                    return true;
                case "ShedullerAddPodrazdPlanes":
                    return true;
                case "ShedullerAddUchastokDocDayPlane":
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Locks chart and structure updates, picks the target elements, and applies the status to
        /// each element that holds a POperTime. The finally block unlocks both and redraws the
        /// chart even if a step throws.
        /// </summary>
        private void ChangeStatus(ChangeType type, ChangeItemType itemType)
        {
            List<GanttChart.Element> selected = new List<GanttChart.Element>();
            LockUpdateChart();
            LockUpdateStructure();
            try
            {
                switch (itemType)
                {
                    case ChangeItemType.Group:
                        {
                            // Group acts on the chart's current main selection.
                            selected.AddRange(ganttChartControl.MainSelected);
                            break;
                        }
                    case ChangeItemType.RabMestoLeft:
                    case ChangeItemType.RabMestoRigth:
                    case ChangeItemType.AllLeft:
                    case ChangeItemType.AllRigth:
                        {
                            List<GanttChart.Element> items = null;
                            if(itemType == ChangeItemType.RabMestoLeft || itemType == ChangeItemType.RabMestoRigth)
                                if(ganttChartControl.MainSelected.Count > 0) items = ganttChartControl.GetHeaderElements(ganttChartControl.MainSelected[0].Key);
                            if (itemType == ChangeItemType.AllLeft || itemType == ChangeItemType.AllRigth) items = ganttChartControl.GetAllElements();
                            
                            if(items != null)
                            {
                                foreach (GanttChart.Element e in items)
                                {
                                    if (itemType == ChangeItemType.RabMestoLeft || itemType == ChangeItemType.AllLeft)
                                    {
                                        // Left picks elements that start at or before the timeline
                                        // point, and right picks those that end at or after it, so
                                        // an element spanning the point falls in both. Example:
                                        // with the point at 10:00, a bar from 9:00 to 11:00 is
                                        // picked on either side, a bar from 11:00 to 12:00 only on
                                        // the right.
                                        if (e.Start <= ganttChartControl.TimeLinePoint)
                                        {
                                            selected.Add(e);
                                        }
                                    }
                                    if (itemType == ChangeItemType.RabMestoRigth || itemType == ChangeItemType.AllRigth)
                                    {
                                        if (e.End >= ganttChartControl.TimeLinePoint)
                                        {
                                            selected.Add(e);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }
                foreach (GanttChart.Element e in selected)
                {
                    POperTime pt = e.Tag as POperTime;
                    if (pt != null)
                    {
                        switch (type)
                        {
                            // Calculated only sets the ResultIsCurrent flag on the time piece's
                            // row, and DisCalculated clears it.
                            case ChangeType.Calculated:
                                pt.Row.SetFlag(ObjectFlags.ResultIsCurrent);
                                break;
                            case ChangeType.DisCalculated:
                                pt.Row.ResetFlag(ObjectFlags.ResultIsCurrent);
                                break;
                            case ChangeType.Completed:
                                // Completed marks the piece as started, completed and calculated
                                // at once, and DisCompleted clears all three flags.
                                pt.Completed = true;
                                pt.Started = true;
                                pt.Calculated = true;
                                break;
                            case ChangeType.DisCompleted:
                                pt.Started = false;
                                pt.Completed = false;
                                pt.Calculated = false;
                                break;
                        }
                    }
                }
            }
            finally
            {
                // The chart is unlocked before the structure. The structure unlock passes true,
                // and a chart refresh follows both unlocks.
                UnLockUpdateChart();
                UnLockUpdateStructure(true);
                UpdateChart(false, false);
            }
        }

        /// <summary>
        /// Walks a grid group row recursively and adds each data row under it, through any depth of
        /// nested groups, to childs. A handle that is not a group row adds nothing. Rows that are
        /// not DBObject are skipped, and the list is appended to without being cleared.
        /// </summary>
        public void getChildRows(GridView view, int groupRowHandle, DBObjectList childs)
        {
            if (!view.IsGroupRow(groupRowHandle)) return;
            int childCount = view.GetChildRowCount(groupRowHandle);
            for (int i = 0; i < childCount; i++)
            {
                int childRowHandle = view.GetChildRowHandle(groupRowHandle, i);
                if (view.IsGroupRow(childRowHandle))
                    getChildRows(view, childRowHandle, childs);
                else
                {
                    DBObject r = view.GetRow(childRowHandle) as DBObject;
                    if (r != null) childs.Add(r);
                }
            }
        }
    }
}
