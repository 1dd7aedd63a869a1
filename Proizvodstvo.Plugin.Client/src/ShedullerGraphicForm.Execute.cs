/*
 * Dispatches the scheduler window's commands by command name. A table view, when present, gets the
 * first chance at each command and can consume it. The remaining commands do one of several
 * things: switch the display Mode and rebuild through UpdateChart, open another document seeded
 * with the shared schedule data sd, open record cards or the editor for the current selection, or
 * change operation status through ChangeStatus. Names not listed fall through to the base class,
 * and slow steps run between Wait.ShowWaitForm and a HideWaitForm placed in finally.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Linq.Expressions;

using Calculation;
using Calculation.BaseControls;
using Calculation.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Service;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Service;
using Service;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;

using GanttChart;

using Proizvodstvo.Plugin.Editor;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, Calculation.Controls.Interfaces.ICustomCreateDocuments
    {
        /// <summary>
        /// Returns true when the command was handled here or by the table view, otherwise whatever
        /// base.Execute returns. Every listed case returns true even when it ends up doing nothing,
        /// for example when there is no selection or a dialog is cancelled, so the caller cannot
        /// tell an empty action from a completed one.
        /// </summary>
        public override bool Execute(ICommand sender)
        {
            // The command name is the only thing the switch uses; sender itself goes only to the
            // table view and to the base class.
            String command = sender.CommandName;

            // Если табличный вид - проверка команд
            if (pTableView != null)
            {
                // The "as" cast gives null for a sender that is not a Command, so the table view
                // receives null in that case.
                bool skip = pTableView.Execute(sender as Command);
                // When the table view reports the command as handled, the switch is skipped
                // entirely, so a name known to both is run only by the table view.
                if (skip) return true;
            }
            
            switch (command)
            {
                case "Save":
                try
                {
                    // The wait form is hidden in finally, so an exception thrown by Save does not
                    // leave it on screen.
                    Wait.ShowWaitForm();
                    Save(true);
                
                }
                finally
                {
                    Wait.HideWaitForm();
                }
                    
                return true;

                case "Preview":
                    // Preview and Print share one method; only the flag differs, false for preview
                    // and true for printing.
                    Print(false);
                    return true;

                case "Print":
                    Print(true);
                    return true;

                case "ShedullerInfo":
                    ShedullerInfo();
                    return true;

                case "Refresh":
                    // Refresh passes true, while the show/hide toggles further down call
                    // RefreshChart(false).
                    RefreshChart(true);
                    return true;

                case "Sheduller.Recalculate":
                    Recalculate();
                    return true;

                case "ShedullerFind":
                    Find();
                    return true;

                case "ShedullerFilter":
                    // Works as a toggle: an active filter is dropped, otherwise a new one is
                    // requested from the order-selection dialog.
                    if (filter != null)
                    {
                        filter = null;
                        UpdateChart(false, true);
                    }
                    else
                    {
                        dynamic dlg = DialogManager.Instance.GetDialogByName("Sheduller.SelectZakazs", false);
                        // If the dialog is not registered, filter stays null, but the chart is
                        // still rebuilt.
                        if (dlg != null)
                        {
                            filter = dlg.Execute(sd);
                        }
                        UpdateChart(false, true);
                    }
                    // The status is updated after the chart so that it reflects the new filter
                    // state.
                    form.UpdateStatus();
                    return true;

                case "ShedullerViewChart":
                    // The chart, table and plan views show all orders, so each of them clears
                    // ActiveZakaz before rebuilding.
                    Mode = Mode.Chart;
                    ActiveZakaz = null;
                    UpdateChart(false, true);
                    form.UpdateStatus();
                    return true;

                case "ShedullerViewZakaz":
                {
                    // Сохранение старого состояния
                    var oldMode = Mode;

                    // Mode is changed from the dialog's flag before it is known whether an order
                    // was picked, which is why oldMode is captured first.
                    dynamic dlg = DialogManager.Instance.GetDialogByName("SelectActiveZakazDlg", false);
                    if (dlg != null)
                    {
                        PZakaz selectedZakaz = dlg.Execute(sd);
                        // The dialog's Row is read through dynamic: a true GantView selects the
                        // order Gantt view (Mode.Zakaz), and false selects the tree view
                        // (Mode.ZakazTree).
                        if (((dynamic)(dlg as Calculation.Controls.FormsDesigner.Controls.FormDialog).Row).GantView)
                        {
                            Mode = Mode.Zakaz;
                        }
                        else
                        {
                            Mode = Mode.ZakazTree;
                        }
                        // When nothing is picked, Mode is reverted and ActiveZakaz keeps its
                        // previous value. For example, in Table mode with GantView ticked and no
                        // order chosen, Mode goes Table → Zakaz → Table. If the dialog is missing,
                        // Mode is untouched, yet the chart is still rebuilt.
                        if (selectedZakaz != null)
                            ActiveZakaz = selectedZakaz;
                        // Если выбираемый заказ = пустой, то возвращаем старое состояние
                        if (selectedZakaz == null)
                            Mode = oldMode;
                    }
                    UpdateChart(false, true);
                    form.UpdateStatus();
                    return true;
                }

                case "ShedullerViewTable":
                    Mode = Mode.Table;
                    ActiveZakaz = null;
                    UpdateChart(false, true);
                    form.UpdateStatus();
                    return true;

                case "ShedullerViewDocPlanes":
                    Mode = Mode.DocPlanes;
                    ActiveZakaz = null;
                    UpdateChart(false, true);
                    form.UpdateStatus();
                    return true;
                
                // Редактор опораций
                case "Sheduller.OperOptions":
                    // The options form is filled through dynamic members, so a misspelt property
                    // fails only at run time, not at compile time.
                    dynamic opt = FormManager.Instance.GetFormByName("P.ShedulleOptionsTable");
                    // Передаем список заказов на форму редактирования операций
                    ObjectBaseList zakazs = new ObjectBaseList();
                    // Passes the Row of every order in sd, not only the selected ones.
                    foreach (PZakaz zakaz in sd.Zakazs)
                    {
                        zakazs.Add(zakaz.Row);
                    }
                    opt.Zakazs = zakazs;

                    // Передаем список выбранных операций на форму редактирования операций
                    var selOperRows = GetSelectedOpers();
                    // Projects the selected operations to their rows; selRows therefore has
                    // exactly as many items as selOperRows.
                    var selRows = new ObjectBaseList(selOperRows.Select(x => x.Row));

                    // Собираем партии изделий выбранных операций без повторов
                    var selRowsEdit = new ObjectBaseList();
                    foreach (dynamic row in selRows)
                    {
                        if (!selRowsEdit.Contains(row.IzdPartia))
                            selRowsEdit.Add(row.IzdPartia);
                    }

                    // Opers is assigned only when at least one operation is selected; otherwise
                    // the form's Opers is left as it was.
                    if (selOperRows.Count > 0)
                         opt.Opers = selRows;

                    // Передаем данные
                    Wait.ShowWaitForm();
                    try
                    {
                        // SD and ExternalSd are set before UpdateRows and AddDocument run.
                        opt.SD = sd;
                        opt.ExternalSd = true;
                        // UpdateRows is called only when operations were passed in.
                        if (selRows.Count > 0)
                            opt.UpdateRows();

                        Calculation.Database.API.AddDocument(opt);
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    return true;

                // Попозиционное представление материалов
                case "Sheduller.Materials":
                    // Reuses the dynamic variable opt declared in the OperOptions section; switch
                    // sections share one scope, and it is assigned here before use.
                    opt = FormManager.Instance.GetFormByName("P.ShedulleMaterialsTable");
                    Wait.ShowWaitForm();
                    try
                    {
                        opt.SD = sd;
                        // The materials form receives only sd and is opened without any selection.
                        Calculation.Database.API.AddDocument(opt);
                }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                return true;

                // Рабочее время
                case "ShedullerWorkTime":
                    dynamic worktime = FormManager.Instance.GetFormByName("P.ShedullerWorkTime");
                    Wait.ShowWaitForm();
                    try
                    {
                        // Data is loaded into the form with UpdateData(sd) before it is added as a
                        // document, and the wait form covers both steps.
                        worktime.UpdateData(sd);
                        Calculation.Database.API.AddDocument(worktime);
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    return true;

                // Расчет трудоемкости(заготовительных, механообработки)
                case "ShedullerUchCompliting":
                    dynamic uchCompl = FormManager.Instance.GetFormByName("P.ShedullerUchCompliting");
                    Wait.ShowWaitForm();
                    try
                    {
                        // Same pattern as the work-time form: the data is loaded from sd first,
                        // then the form is opened as a document.
                        uchCompl.UpdateData(sd);
                        Calculation.Database.API.AddDocument(uchCompl);
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    return true;

                // The twenty status commands form a grid of four change types (Completed,
                // DisCompleted, Calculated, DisCalculated) and five scopes. The suffix Selected
                // maps to Selected, SelectedMestoLeft to RabMestoLeft, SelectedMestoRigth to
                // RabMestoRigth, AllLeft to AllLeft and AllRigth to AllRigth.
                case "ShedullerCompletedSelected":
                    ChangeStatus(ChangeType.Completed, ChangeItemType.Selected);
                    return true;
                case "ShedullerCompletedSelectedMestoLeft":
                    ChangeStatus(ChangeType.Completed, ChangeItemType.RabMestoLeft);
                    return true;
                case "ShedullerCompletedSelectedMestoRigth":
                    ChangeStatus(ChangeType.Completed, ChangeItemType.RabMestoRigth);
                    return true;
                case "ShedullerCompletedAllLeft":
                    ChangeStatus(ChangeType.Completed, ChangeItemType.AllLeft);
                    return true;
                case "ShedullerCompletedAllRigth":
                    ChangeStatus(ChangeType.Completed, ChangeItemType.AllRigth);
                    return true;

                // DisCompleted reverses Completed over the same five scopes.
                case "ShedullerDisCompletedSelected":
                    ChangeStatus(ChangeType.DisCompleted, ChangeItemType.Selected);
                    return true;
                case "ShedullerDisCompletedSelectedMestoLeft":
                    ChangeStatus(ChangeType.DisCompleted, ChangeItemType.RabMestoLeft);
                    return true;
                case "ShedullerDisCompletedSelectedMestoRigth":
                    ChangeStatus(ChangeType.DisCompleted, ChangeItemType.RabMestoRigth);
                    return true;
                case "ShedullerDisCompletedAllLeft":
                    ChangeStatus(ChangeType.DisCompleted, ChangeItemType.AllLeft);
                    return true;
                case "ShedullerDisCompletedAllRigth":
                    ChangeStatus(ChangeType.DisCompleted, ChangeItemType.AllRigth);
                    return true;

                // Calculated follows the same scope mapping as Completed.
                case "ShedullerCalculatedSelected":
                    ChangeStatus(ChangeType.Calculated, ChangeItemType.Selected);
                    return true;
                case "ShedullerCalculatedSelectedMestoLeft":
                    ChangeStatus(ChangeType.Calculated, ChangeItemType.RabMestoLeft);
                    return true;
                case "ShedullerCalculatedSelectedMestoRigth":
                    ChangeStatus(ChangeType.Calculated, ChangeItemType.RabMestoRigth);
                    return true;
                case "ShedullerCalculatedAllLeft":
                    ChangeStatus(ChangeType.Calculated, ChangeItemType.AllLeft);
                    return true;
                case "ShedullerCalculatedAllRigth":
                    ChangeStatus(ChangeType.Calculated, ChangeItemType.AllRigth);
                    return true;

                // DisCalculated reverses Calculated over the same five scopes.
                case "ShedullerDisCalculatedSelected":
                    ChangeStatus(ChangeType.DisCalculated, ChangeItemType.Selected);
                    return true;
                case "ShedullerDisCalculatedSelectedMestoLeft":
                    ChangeStatus(ChangeType.DisCalculated, ChangeItemType.RabMestoLeft);
                    return true;
                case "ShedullerDisCalculatedSelectedMestoRigth":
                    ChangeStatus(ChangeType.DisCalculated, ChangeItemType.RabMestoRigth);
                    return true;
                case "ShedullerDisCalculatedAllLeft":
                    ChangeStatus(ChangeType.DisCalculated, ChangeItemType.AllLeft);
                    return true;
                case "ShedullerDisCalculatedAllRigth":
                    ChangeStatus(ChangeType.DisCalculated, ChangeItemType.AllRigth);
                    return true;

                case "ShedullerNotifyMessage":
                {
                    var warningStr = "";
                    // Nothing is shown when no operation time is selected or when GetWarnings
                    // returns blank text.
                    var operTime = GetSelectedOperTime();
                    if (operTime != null)
                    {
                        warningStr = GetWarnings(operTime);
                    }
                    if (!string.IsNullOrWhiteSpace(warningStr))
                    {
                        IxsafenMessage.ShowInformation(warningStr);
                    }
                    return true;
                }

                case "ShedullerCard":
                    {
                        POperTime operTimeProperties = null;
                        // In the table and plan views there is no Gantt selection, so the card is
                        // taken from the selected operation time. Nothing opens when none is
                        // selected.
                        if (Mode != Mode.Table && Mode != Mode.DocPlanes)
                        {
                            // Exactly one selected bar is required; with several bars selected,
                            // the code moves on to the header check instead.
                            if (ganttChartControl.MainSelected.Count == 1)
                            {
                                operTimeProperties = ganttChartControl.MainSelected[0].Tag as POperTime;
                                CardForm.Execute(operTimeProperties.Row);
                            }
                            else
                            {
                                // With exactly one selected row header, a work-place header opens
                                // its work-place card. In ZakazMode, a link header opens the card
                                // of the link's child row.
                                if (ganttChartControl.SelectedHeaders.Count == 1)
                                {
                                    var mesto = ganttChartControl.SelectedHeaders[0].Tag as PRabMesto;
                                    // if mesto
                                    if (mesto != null)
                                    {
                                        CardForm.Execute(mesto.Row);
                                    }
                                    // if child of link
                                    if (ZakazMode)
                                    {
                                        var link = ganttChartControl.SelectedHeaders[0].Tag as Calculation.Database.BaseLink;
                                        if (link != null)
                                        {
                                            CardForm.Execute(link.ChildRow);
                                        }
                                    }
                                }
                                else
                                {
                                    // When neither exactly one bar nor exactly one header is
                                    // selected, the selected sbor is tried, and nothing opens if
                                    // there is none.
                                    var @sbor = GetSelectedSbor();
                                    if (@sbor != null)
                                    {
                                        CardForm.Execute(@sbor.Row);
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Here the card opens only when an operation time is selected.
                            operTimeProperties = GetSelectedOperTime();
                            if (operTimeProperties != null)
                                CardForm.Execute(operTimeProperties.Row);
                        }
                        return true;
                    }

                case "ShedullerOper":
                    {
                        // These four commands all start from the selected operation and open the
                        // card of the operation itself, its Partia, its PIzdelie, or its
                        // Partia.SubZakaz. SubZakaz is passed as is, not through a .Row.
                        POper office = GetSelectedOper();
                        CardForm.Execute(office.Row);
                        return true;
                    }
                case "ShedullerIzdPartia":
                    {
                        POper office = GetSelectedOper();
                        CardForm.Execute(office.Partia.Row);
                        return true;
                    }
                case "ShedullerIzd":
                    {
                        POper office = GetSelectedOper();
                        CardForm.Execute(office.PIzdelie.Row);
                        return true;
                    }
                case "ShedullerSubZakaz":
                {
                        POper office = GetSelectedOper();
                        CardForm.Execute(office.Partia.SubZakaz);
                        return true;
                    }
                case "ShedullerZakaz":
                    {
                        // In order Gantt mode the active order's card opens directly, without
                        // going through a selected operation.
                        if (Mode != Mode.Zakaz)
                        {
                            POper office = GetSelectedOper();
                            CardForm.Execute(office.PIzdelie.PZakaz.Row);
                        }
                        else
                        {
                            CardForm.Execute(ActiveZakaz.Row);
                        }
                        return true;
                    }

                case "ShedullerZakazEditor":
                    {
                        // Every branch opens PEditorForm on an order's ContentObjectRow at its
                        // CreationTime, with saving disabled, cached mode on and a back reference
                        // to this form. Each branch then docks the editor before setting
                        // SelectedRow.
                        if (Mode == Mode.Table || Mode == Mode.Chart || Mode == Mode.DocPlanes)
                        {
                            var office = GetSelectedOper();
                            var sOperTime = GetSelectedOperTime();

                            var editor = new PEditorForm(ServiceManager.Instance.MainForm, office.PIzdelie.PZakaz.ContentObjectRow, office.PIzdelie.PZakaz.ContentObjectRow.CreationTime, true);
                            editor.ShedullerGraphicForm = this;
                            editor.DisableSave = true;
                            editor.CachedMode = true;
                            (ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(editor, DockState.Document);
                            // The selected operation time is preferred; the operation's own row is
                            // the fallback.
                            if (sOperTime != null)
                                editor.SelectedRow = sOperTime.Row;
                            else 
                                editor.SelectedRow = office.Row;
                        }

                        if (Mode == Mode.Zakaz)
                        {
                            // Only the first selected header is used. Its order is ActiveZakaz
                            // rather than one found through an operation.
                            if (ganttChartControl.SelectedHeaders.Count > 0)
                            {
                                // This cast is to Link, while the card command casts to BaseLink;
                                // a header whose Tag is not a Link opens nothing here.
                                var link = ganttChartControl.SelectedHeaders[0].Tag as Calculation.Database.Link;
                                if (link != null)
                                {
                                    var editor = new PEditorForm(ServiceManager.Instance.MainForm, ActiveZakaz.ContentObjectRow, ActiveZakaz.ContentObjectRow.CreationTime, true);
                                    editor.ShedullerGraphicForm = this;
                                    editor.DisableSave = true;
                                    editor.CachedMode = true;
                                    (ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(editor, DockState.Document);
                                    editor.SelectedRow = link.ChildRow as Row;
                                }
                            }
                            else
                            {
                                var operTimeProperties = GetSelectedOperTime();
                                // Without a selected operation time, the command ends without
                                // opening an editor.
                                if (operTimeProperties == null)
                                    return true;
                                var editor = new PEditorForm(ServiceManager.Instance.MainForm, operTimeProperties.POper.PIzdelie.PZakaz.ContentObjectRow, operTimeProperties.POper.PIzdelie.PZakaz.ContentObjectRow.CreationTime, true);
                                editor.ShedullerGraphicForm = this;
                                editor.DisableSave = true;
                                editor.CachedMode = true;
                                (ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(editor, DockState.Document);
                                editor.SelectedRow = operTimeProperties.Row;
                            }
                        }

                        if (Mode == Mode.ZakazTree)
                        {
                            // The tree view always selects the operation row, never an operation
                            // time.
                            POper office = GetSelectedOper();

                            var editor = new PEditorForm(ServiceManager.Instance.MainForm, office.PIzdelie.PZakaz.ContentObjectRow, office.PIzdelie.PZakaz.ContentObjectRow.CreationTime, true);
                            editor.ShedullerGraphicForm = this;
                            editor.DisableSave = true;
                            editor.CachedMode = true;
                            (ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(editor, DockState.Document);
                            editor.SelectedRow = office.Row;
                        }

                        return true;
                    }

                case "ShedullerSplitOper":
                    SplitOper();
                    return true;

                case "ShedullerAddProstoi":
                    // Both commands use AddRabMestoTime; false is passed for ShedullerAddProstoi
                    // and true for ShedullerAddRemont.
                    AddRabMestoTime(false);
                    return true;

                case "ShedullerAddRemont":
                    AddRabMestoTime(true);
                    return true;

                case "Delete":
                    // Delete is handled here only when the table view did not consume it first.
                    DeleteObjects();
                    return true;

                case "ShedullerSetCurrentTime":
                    // The chart's current time is set to the position of TimeLinePoint, and
                    // Refresh redraws the chart with that value.
                    ganttChartControl.CurrentTime = ganttChartControl.TimeLinePoint;
                    ganttChartControl.Refresh();
                    return true;

                case "ShedullerGoNow":
                    // Scrolls the chart to the time given by IxsafenDateTime.CurrentTime without
                    // changing the chart's CurrentTime.
                    ganttChartControl.GoToDateTime(IxsafenDateTime.CurrentTime);
                    return true;

                case "ShedullerGoDate":
                {
                    dynamic dlg = DialogManager.Instance.GetDialogByName("Sheduller.SelectDay", false);
                    // The chart navigates only when the day dialog closes with OK.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        ganttChartControl.GoToDateTime(dlg.Row.Date);
                    }
                    return true;
                }

                case "ShedullerAddPlanes":
                    AddPlanes();
                    return true;

                case "ShedullerAddPodrazdPlanes":
                    AddPodrazdPlanes();
                    return true;

                case "ShedullerAddUchastokDocDayPlane":
                    AddUchastokDocDayPlane();
                    return true;

                case "ShedullerReloadData":
                    // ReloadData is a separate command from Refresh, which calls
                    // RefreshChart(true).
                    ReloadData();
                    return true;

                case "ShedullerNotAffected":
                    // Передаем данные
                    opt = FormManager.Instance.GetFormByName("P.ShedulleNotAffectedOpers");
                    Wait.ShowWaitForm();
                    try
                    {
                        opt.SD = sd;

                        Calculation.Database.API.AddDocument(opt);
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    return true;

                case "ShedullerShowCompleted":
                    // The display toggles flip a flag and redraw with RefreshChart(false).
                    ShowCompleted = !ShowCompleted;
                    RefreshChart(false);
                    return true;

                case "ShedullerShowEmptyRabMesta":
                    ShowEmptyRabMesta = !ShowEmptyRabMesta;
                    RefreshChart(false);
                    return true;
                
                case "ShedullerDefaultSort":
                    DefaultSort = !DefaultSort;
                    // Сейчас перезагрузка нужна для изменения порядка колонок
                    if (pTableView != null) pTableView.grid.Tree.RecreateColumns();
                    RefreshChart(false);
                    return true;

                case "ShedullerNewDocPlane":
                    // Flips the plugin-wide option and saves it immediately; the chart is not
                    // refreshed.
                    ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane = !ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane;
                    ProizvodstvoPlugin.Instance.Options.Save();
                    return true;

                default:
                    // Any name not listed, including ones the table view declined, is passed to
                    // the base class, whose result is returned.
                    return base.Execute(sender);
            }
 
        }
    }
}
