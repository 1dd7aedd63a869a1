/*
 * Builds a dockable production-schedule tool window around a Gantt chart control, with toolbar and
 * menu commands, context-menu filtering and jumps from import events to schedule objects. The
 * static Open methods either load schedule data on a background Task and create the form when it
 * finishes, or create it at once from data the caller supplies. Every constructor first runs the
 * base constructor, which calls InitializeComponent and registers all commands. Each data
 * constructor then sets the caption and view mode, draws the chart with UpdateChart and finally
 * calls Init. Init hooks chart mouse events, starts a one-minute clock timer and subscribes to
 * database change notifications, which are passed to UpdateStructure unless updates are locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation;
using Calculation.Forms;
using System.Drawing;
using Calculation.Database;
using Calculation.BaseControls;
using Proizvodstvo.Plugin.Client.Shedule;
using Calculation.Controls;
using Proizvodstvo.Plugin.Server;
using Calculation.Service;
using Service;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using Calculation.Interfaces;
using System.Windows.Forms;
using GanttChart;
using Calculation.Database.Service;
using System.ComponentModel;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : Calculation.Controls.IxsafenToolWindow, Calculation.Database.Interfaces.ICustomCreateReports, Calculation.Controls.Interfaces.ICustomCreateDocuments
    {
        #region Переменные

        /// <summary>
        /// Auto-reload timer. The constructor starts it only when the plugin's AutoReload option is
        /// on, with a 10-second interval, and each tick checks the option again before reloading.
        /// </summary>
        Timer timer = new Timer();
        /// <summary>
        /// colors - цвета.
        /// </summary>
        private Color[] colors = { Color.Tan, Color.DarkOrange, Color.Goldenrod, Color.YellowGreen, Color.PaleGreen, Color.SeaGreen,  Color.PaleTurquoise, Color.SkyBlue, Color.DodgerBlue, Color.SlateBlue, Color.Plum, Color.Pink};

        /// <summary>
        /// Backing field for ShowEmptyRabMesta. The property setter also pushes the value to the
        /// chart's ShowEmptyHeaders, so assigning the field directly leaves the chart out of step.
        /// </summary>
        private bool showEmptyRabMesta = false;
        private bool defaultSort = true;
        private bool showCompleted = false;

        /// <summary>
        /// Created and started in Init with a 60-second interval; each tick moves the chart's
        /// current-time marker.
        /// </summary>
        private Timer t = null;

        private PZakaz activeZakaz = null;
        /// <summary>
        /// Backing field for Mode. The field initializer does not run the Mode setter, so
        /// EnableChangeItemHeader on the chart is only updated once Mode is assigned.
        /// </summary>
        private Mode zakazMode = Mode.Chart;

        /// <summary>
        /// Copy of the caption that SetCaption stores after it sets Text and ToolTipText.
        /// </summary>
        private string text;

        /// <summary>
        /// Set to the inverse of the active flag in the date-range constructor, and cleared there
        /// again only when the caller passes data that carries a PSchedule.
        /// </summary>
        internal bool ReadOnly = false;

        private List<object> visiblePrintRows = new List<object>();
        /// <summary>
        /// Reset to the current time in Init, after the first chart build.
        /// </summary>
        private System.DateTime lastUpdateTime = DateTime.Now;

        private List<PZakaz> filter = null;
        private DBObjectActionObjectList updateStructureList = new DBObjectActionObjectList();
        private Timer updatetimer;
        private ShedulerData _sd = new ShedulerData();
        private ShedulerOptions so = new ShedulerOptions();
        private int lockUpdateStructure = 0;
        private int lockUpdateChart = 0;
        private bool structureChanged = false;
        private Dictionary<Guid, GroupItem> groups = new Dictionary<Guid, GroupItem>();
        private List<SelectionTag> selection = new List<SelectionTag>();
        private List<POperTime> selectedOperTimes = new List<POperTime>();
        private Guid emptyPodrazd = new Guid("{5624D4C2-540F-4318-9562-CA2BCA44FC18}");
        private Guid emptyUchastok = new Guid("{6E253EB4-118B-4982-A437-2D4E56B76D7F}");
        private Calculation.Controls.FormsDesigner.Controls.FormUserControl tableView = null;
        private ZakazsView zakazsView = null;
        private Calculation.Controls.FormsDesigner.Controls.FormObjectGrid grid = null;
        private PSheduleTableView pTableView = null;
        private bool needUpdateChart = false;
        private System.ComponentModel.IContainer components = null;
        private GanttChartControl ganttChartControl;

        #endregion

        /// <summary>
        /// Base constructor shared by every other constructor, which chain to it with this(form).
        /// It creates the designer controls, registers the commands and wires the auto-reload
        /// timer, but it loads no schedule data.
        /// </summary>
        public ShedullerGraphicForm(Calculation.Controls.BaseForm form)
            : base(form)
        {
            // Must run before ganttChartControl is used below, because the designer code creates
            // that control.
            InitializeComponent();

            // Prefix for embedded resource names. For example, a + "filter.png" gives
            // "Proizvodstvo.Plugin.Client.Resources.filter.png".
            string a = "Proizvodstvo.Plugin.Client.Resources.";

            // Top-level command with no image. Every later command is given its menu button as the
            // parent, so all of them appear under this one menu entry.
            Command chartCommand = AddCommand1("ShedullerChart", "Производственное расписание", (Image)null, false, true, "Help", (BarItem)null, false, (string)null, (BarItem)null, false, (string)null, (Bar)null, this);

            // The new toolbar is placed at the dock column and row of the main form's QuickOptions
            // bar, so the two share a docking position.
            Bar quickOptions = Calculation.Controls.ServiceManager.Instance.MainForm.FindToolStrip("QuickOptions");
            Bar toolStrip = form.AddToolStrip("ShedullerChart", "ShedullerChart", new Point(quickOptions.DockCol, quickOptions.DockRow));

            AddCommand1("ShedullerViewChart", "Производственное расписание", LoadImage(a + "Project-Gant Chart.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerViewZakaz", "Заказ", LoadImage(a + "08_24x24.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerViewTable", "Табличный вид", LoadImage(a + "table_gear.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerViewDocPlanes", "Вид посменного расписания", LoadImage(a + "Workers.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerWorkTime", "Загрузка оборудования в процентах", LoadImage(a + "percent.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerUchCompliting", "Выполняемость заказа", LoadImage(a + "dot-chart.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("Sheduller.OperOptions", "Настройка операций", LoadImage(a + "app_options.png"), false, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("Sheduller.Materials", "Настройка материалов", LoadImage(a + "nut_and_bolt.png"), false, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("Sheduller.Recalculate", "Пересчитать", LoadImage(a + "calc_24.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerFind", "Найти", LoadImage(a + "find_next.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerFilter", "Фильтр", LoadImage(a + "filter.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerInfo", "Информация", LoadImage(a + "Information-2.png"), true, true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerReloadData", "Перегрузить данные", LoadImage(a + "DB_reload.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerNotAffected", "Список не расчитанных операций", LoadImage(a), true, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerShowCompleted", "Показывать завершенные", LoadImage(a + "flag green.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerShowEmptyRabMesta", "Показывать пустые рабочие места", LoadImage(a + "hammer.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerDefaultSort", "Сортировка по умолчанию", LoadImage(a + "table_sort.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerNewDocPlane", "Новое сменное задание при добавлении", LoadImage(a + "timer_24.png"), true, chartCommand.GetMenuButton(), true, (BarItem)null, true, toolStrip, this);
            AddCommand1("ShedullerNotifyMessage", "Уведомление", LoadImage(a + "Information-2.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerCard", "Карточка", ImageLoader.LoadImage("Card.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerOper", "Операция", Part.GetChapter("Oper").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerIzdPartia", "Партия изделий", Part.GetChapter("IzdPartia").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerIzd", "Изделие", Part.GetChapter("Izdelie").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerSubZakaz", "Подзаказ", Part.GetChapter("SubZakaz").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerZakaz", "Заказ", Part.GetChapter("Zakaz").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerZakazEditor", "Редактор заказа", ImageLoader.LoadImage("View.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);

            // Starts a command group. The child commands are attached to
            // command.GetContextMenuButton() and so appear under this parent. Reassigning the
            // command variable further down starts the next group (cancel completion, calculated,
            // cancel calculated, go to).
            Command command = AddCommand1("ShedullerCompleted", "Завершить", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerCompletedSelected", "Завершить выделенное", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCompletedSelectedMestoLeft", "Завершить на рабочем месте слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCompletedSelectedMestoRigth", "Завершить на рабочем месте справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCompletedAllLeft", "Завершить все слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCompletedAllRigth", "Завершить все справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);

            command = AddCommand1("ShedullerDisCompleted", "Отменить завершение", LoadImage(a + "filter123.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerDisCompletedSelected", "Отменить завершение выделенного", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCompletedSelectedMestoLeft", "Отменить завершение на рабочем месте слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCompletedSelectedMestoRigth", "Отменить завершение на рабочем месте справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCompletedAllLeft", "Отменить завершение всего слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCompletedAllRigth", "Отменить завершение всего справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);

            command = AddCommand1("ShedullerCalculated", "Расчитано", LoadImage(a + "filter123.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerCalculatedSelected", "Расчитано выделенное", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCalculatedSelectedMestoLeft", "Расчитано на рабочем месте слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCalculatedSelectedMestoRigth", "Расчитано на рабочем месте справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCalculatedAllLeft", "Расчитано все слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerCalculatedAllRigth", "Расчитано все справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);

            command = AddCommand1("ShedullerDisCalculated", "Отменить расчитано", LoadImage(a + "filter123.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerDisCalculatedSelected", "Отменить расчитано выделенного", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCalculatedSelectedMestoLeft", "Отменить расчитано на рабочем месте слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCalculatedSelectedMestoRigth", "Отменить расчитано на рабочем месте справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCalculatedAllLeft", "Отменить расчитано всего слева", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerDisCalculatedAllRigth", "Отменить расчитано всего справа", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);

            AddCommand1("ShedullerSplitOper", "Разбить операцию", LoadImage(a + "filter123.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerAddProstoi", "Добавить простой", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerAddRemont", "Добавить ремонт", LoadImage(a + "filter123.png"), false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerSetCurrentTime", "Установить как текущее время", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);

            // Navigation group: its two children jump the chart to the current moment or to a
            // date.
            command = AddCommand1("ShedullerGo", "Перейти", LoadImage(a + "filter123.png"), true, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerGoNow", "Сейчас", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);
            AddCommand1("ShedullerGoDate", "К дате", LoadImage(a + "filter123.png"), false, false, chartCommand.GetMenuButton(), true, command.GetContextMenuButton(), false, toolStrip, this);

            // The three planning-document commands take their images from the matching chapters,
            // not from the resource prefix.
            AddCommand1("ShedullerAddPlanes", "Сформировать сменное задание", Part.GetChapter("DocDayPlane").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerAddUchastokDocDayPlane", "Сформировать задание участка", Part.GetChapter("UchastokDocDayPlane").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);
            AddCommand1("ShedullerAddPodrazdPlanes", "Сформировать план работы подразделения", Part.GetChapter("PodrazdDocDayPlane").Image as Image, false, chartCommand.GetMenuButton(), true, (BarItem)null, false, toolStrip, this);

            // Syncs the chart with the field's initial value (false), because the field
            // initializer bypasses the property setter.
            ganttChartControl.ShowEmptyHeaders = ShowEmptyRabMesta;
            // Subscribes to double clicks in the shared events form. The handler returns at once
            // while this window is not visible.
            EventsForm.Instance.MouseDoubleClick += new MouseEventHandler(Instance_MouseDoubleClick);

            if (ProizvodstvoPlugin.Instance.Options.AutoReload)
            {
                // Ten seconds between automatic reloads.
                timer.Interval = 10000;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
        }

        /// <summary>
        /// Reloads only while AutoReload is still on, so turning the option off stops reloads even
        /// though the timer keeps ticking.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (ProizvodstvoPlugin.Instance.Options.AutoReload)
            {
                ReloadData();
            }
        }

        /// <summary>
        /// Cancels the context menu unless the mouse is over content the commands can act on. The
        /// test used depends on the current view mode.
        /// </summary>
        protected override void OnBeforePopupMenu(System.ComponentModel.CancelEventArgs e)
        {
            if (Mode == Mode.ZakazTree)
            {
                // The mouse position is converted to the tree's client coordinates before hit
                // testing.
                TreeListHitInfo hi = zakazsView.ZakazsTree.CalcHitInfo(zakazsView.ZakazsTree.PointToClient(Control.MousePosition));
                // In the order tree, only a click on a cell keeps the menu.
                if (!(hi.HitInfoType == HitInfoType.Cell)) e.Cancel = true;
            }

            if (Mode == Mode.Table || Mode == Mode.DocPlanes)
            {
                GridHitInfo hi = grid.Tree.MainView.CalcHitInfo(grid.Tree.PointToClient(Control.MousePosition)) as GridHitInfo;
                // The empty then-branch keeps the menu for a row cell, the empty row area, a row
                // detail or any non-negative row handle, which is a data row. Other hits,
                // including the negative handles DevExpress uses for group rows, cancel it.
                if (hi.InRowCell || hi.HitTest == GridHitTest.EmptyRow || hi.HitTest == GridHitTest.RowDetail || hi.RowHandle >= 0) { } else
                    e.Cancel = true;
            }
            // Always called, so the base class sees the Cancel flag set above.
            base.OnBeforePopupMenu(e);
        }

        /// <summary>
        /// ShowEmptyRabMesta - булевое свойство, показывает или скрывает пустые строки в диаграмме.
        /// </summary>
        public bool ShowEmptyRabMesta
        {
            get { return showEmptyRabMesta; }
            // Writes the field and then copies it to the chart's ShowEmptyHeaders, which keeps the
            // two in step.
            set { showEmptyRabMesta = value; ganttChartControl.ShowEmptyHeaders = ShowEmptyRabMesta; }
        }
        /// <summary>
        /// DefaultSort - булевое свойство, использовать ли расширенную сортировку для рабочих мест.
        /// </summary>
        public bool DefaultSort
        {
            get { return defaultSort; }
            set { defaultSort = value; }
        }

        /// <summary>
        /// ShowCompleted - булевое свойство, показывать ли завершенные работы.
        /// </summary>
        public bool ShowCompleted
        {
            get { return showCompleted; }
            set { showCompleted = value; }
        }

        #region Операции

        /// <summary>
        /// Runs on the background worker. The argument is the object array {active, from, to}
        /// packed by Open, read back by position, so the order in both places must match. A new
        /// Sheduler is built with both material checks turned off. The data it returns becomes
        /// e.Result, which task_TaskCompleted reads.
        /// </summary>
        private static void task_DoWork(object sender, DoWorkEventArgs e)
        {
            Task task = Task.GetTask(sender);

            bool active = (bool)((Array)e.Argument).GetValue(0);
            DateTime from = (DateTime)((Array)e.Argument).GetValue(1);
            DateTime to = (DateTime)((Array)e.Argument).GetValue(2);

            ShedulerData sd = new ShedulerData();

            Sheduler sh = new Sheduler(null, new ShedulerOptions() { CheckMaterialsDeficit = false, CheckMaterialsExist = false });
            sh.task = task;
            sd = sh.GetZakazs(active, false, from, to, null, null);
            e.Result = sd;
            
        }

        /// <summary>
        /// Runs when the loading task finishes. It detaches both static handlers from the task,
        /// then builds the form from the loaded data and docks it as a document. Passing sd to the
        /// constructor means the data is not loaded a second time.
        /// </summary>
        private static void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);

            task.DoWork -= task_DoWork;
            task.TaskCompleted -= task_TaskCompleted;

            ShedulerData sd = e.Result as ShedulerData;

            ShedullerGraphicForm shedullerForm = new ShedullerGraphicForm(Calculation.Controls.ServiceManager.Instance.MainForm, sd.Active, sd.From, sd.To, sd);
            (Calculation.Controls.ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(shedullerForm, DockState.Document);

        }

        /// <summary>
        /// Asynchronous open: registers a task in the task form, wires the static handlers and
        /// starts it. The window only appears when the task completes.
        /// </summary>
        public static void Open(bool active, DateTime from, DateTime to)
        {
            Task a = TaskForm.AddTask("Открытие расписания", false);
            a.DoWork += new DoWorkEventHandler(task_DoWork);
            a.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
            a.StartTask(new object[] { active, from, to  });
        }

        /// <summary>
        /// Synchronous open from data already loaded. The options are assigned after construction,
        /// that is, after the constructor's first UpdateChart has run.
        /// </summary>
        public static void Open(ShedulerData sd, ShedulerOptions so)
        {
            ShedullerGraphicForm shedullerForm = new ShedullerGraphicForm(Calculation.Controls.ServiceManager.Instance.MainForm, sd.Active, sd.From, sd.To, sd);
            shedullerForm.So = so;
            (Calculation.Controls.ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(shedullerForm, DockState.Document);
        }
        #endregion

        /// <summary>
        /// Finds the schedule object whose ObjectId matches the Guid tag of the selected import
        /// event. The search goes depth first through order, product, batch, operation and
        /// operation time, and the first match wins. Orders and products clear the selection and
        /// open the order editor. Lower levels try SelectItem first and open the editor only when
        /// it returns false. In each case the chart then scrolls to the matched object's start
        /// time.
        /// </summary>
        void Instance_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!Visible) return;

            ImportEvent importEvent = EventsForm.Instance.SelectedImportEvent;
            if (importEvent != null)
            {
                object tag = importEvent.Tag;
                if (tag is Guid)
                {
                    ((MouseEventExtArgs)e).Handled = true;
                    // The event is marked handled only for Guid tags, so other import events stay
                    // free for other listeners.
                    Guid objectId = (Guid)tag;

                    foreach (PZakaz z in sd.Zakazs)
                    {
                        if (z.Row.ObjectId == objectId)
                        {
                            SelectItem(null, null);
                            OpenEditor(z.ContentObjectRow, z.Row);
                            ganttChartControl.GoToDateTime(z.TimeStart);
                            return;
                        }

                        foreach (PIzdelie i in z.Izdelia)
                        {
                            if (i.Row.ObjectId == objectId)
                            {
                                SelectItem(null, null);
                                OpenEditor(z.ContentObjectRow, z.Row);
                                ganttChartControl.GoToDateTime(i.TimeStart);
                                return;
                            }

                            foreach (PIzdPartia p in i.Partias)
                            {
                                if (p.Row.ObjectId == objectId)
                                {
                                    if (!SelectItem(p, null))
                                        OpenEditor(z.ContentObjectRow, p.Row);
                                    ganttChartControl.GoToDateTime(p.TimeStart);
                                    return;
                                }

                                foreach (POper o in p.Opers)
                                {
                                    if (o.Row.ObjectId == objectId)
                                    {
                                        // A matched operation is selected through its first
                                        // operation time, or through null when it has none.
                                        POperTime ot = o.OperTimes.Count > 0 ? o.OperTimes[0] : null;
                                        if (!SelectItem(p, ot))
                                            OpenEditor(z.ContentObjectRow, o.Row);
                                        ganttChartControl.GoToDateTime(o.TimeStart);
                                        return;
                                    }

                                    foreach (POperTime ot in o.OperTimes)
                                        if (ot.Row.ObjectId == objectId)
                                        {
                                            if (!SelectItem(p, ot))
                                                OpenEditor(z.ContentObjectRow, ot.Row);
                                            ganttChartControl.GoToDateTime(ot.TimeStart);
                                            return;
                                        }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the form from data supplied by the caller. The view mode is DocPlanes when the
        /// data holds a non-virtual PSchedule and Chart otherwise. Mode is assigned before
        /// UpdateChart runs, and Init runs only after that first chart build.
        /// </summary>
        public ShedullerGraphicForm(Calculation.Controls.BaseForm form, ShedulerData data)
            : this(form)
        {
            sd = data;
            SetCaption();

            UpdateCaption();
            if (data.PSchedule != null && !data.PSchedule.IsVirtual)
            {
                Mode = Mode.DocPlanes;
            }
            else
                Mode = Mode.Chart;

            UpdateChart(true, true, null);
            Init();
        }

        /// <summary>
        /// Called once at the end of each data constructor. DBMessagesService.AfterObjectChanges is
        /// a static event, so from this point on, changes to database objects reach this window.
        /// </summary>
        private void Init()
        {
            lastUpdateTime = DateTime.Now;

            ganttChartControl.GanttChartView.MouseDoubleClick += ganttChartControl_MouseDoubleClick;
            ganttChartControl.GanttChartView.MouseMove += ganttChartControl_MouseMove;

            t = new Timer();
            // One minute between updates of the current-time marker.
            t.Interval = 60000;
            t.Tick += t_Tick;
            t.Start();
            DBMessagesService.AfterObjectChanges += new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
        }

        /// <summary>
        /// Drops change notifications while structure updates are locked. Otherwise it passes the
        /// changed objects on and lets the chart update only when chart updates are not locked.
        /// </summary>
        private void DBMessagesService_AfterObjectChanges(object sender, AfterDBObjectActionEventArgs e)
        {
            if (LockedUpdateStructure) return;
            UpdateStructure(e.Objects, true, !LockedUpdateChart);
        }

        /// <summary>
        /// Moves the current-time marker to the application's current time and repaints, so the
        /// marker advances once a minute.
        /// </summary>
        void t_Tick(object sender, EventArgs e)
        {
            ganttChartControl.CurrentTime = IxsafenDateTime.CurrentTime;
            ganttChartControl.Refresh();
        }

        private void Application_LeaveThreadModal(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// For inactive data the tab shows the date range, for example "Расписание с {From} по
        /// {To}". When a PSchedule is present, its department, workplace group, plan and name
        /// replace that text. The result is copied to Text, ToolTipText and the text field.
        /// </summary>
        public void SetCaption()
        {
            if (!sd.Active)
                TabText = String.Format("Расписание с {0} по {1}", sd.From, sd.To);

            if (sd != null && sd.PSchedule != null) 
                TabText = String.Format("Расписание '{0} {1}' '{2}' {3}", sd.PSchedule.Podrazd, sd.PSchedule.RabMestoGroup, sd.PSchedule.PodrazdPlane, sd.PSchedule.Name);
            Text = TabText;
            ToolTipText = Text;

            text = Text;
        }

        /// <summary>
        /// Builds the form for a date range. When sd is null, the data is loaded here through
        /// GetZakazs on a Sheduler with default options. Mode is never assigned on this path, so
        /// the view stays at its initial Chart value and the setter does not run.
        /// </summary>
        public ShedullerGraphicForm(Calculation.Controls.BaseForm form, bool active, DateTime from, DateTime to, ShedulerData sd = null)
            : this(form)
        {
            Sheduler sh = new Sheduler(null, new ShedulerOptions());
            // Inactive data opens read-only.
            ReadOnly = !active;

            if (sd != null)
                this.sd = sd;
            else
                this.sd = sh.GetZakazs(active, false, from, to, null, null);

            // Tests the parameter, not the field, so only caller-supplied data with a PSchedule
            // clears ReadOnly. Data loaded just above leaves it as set from the active flag.
            if (sd != null && sd.PSchedule != null)
                this.ReadOnly = false;

            SetCaption();

            // First chart build. It passes false as the first argument, where the ShedulerData
            // constructor passes true.
            UpdateChart(false, true, null);
            Init();
        }

        public PZakaz ActiveZakaz
        {
            get
            {
                return activeZakaz;
            }
            set
            {
                activeZakaz = value;
            }
        }

        /// <summary>
        /// True only in Mode.Zakaz; the other modes return false.
        /// </summary>
        public bool ZakazMode { get { return zakazMode == Mode.Zakaz; } }
        public Mode Mode 
        {
            get { return zakazMode; }
            set 
            {
                zakazMode = value;
                // Item headers on the chart may be edited in every mode except the Mode enum's
                // default value.
                ganttChartControl.EnableChangeItemHeader = (zakazMode != default(Mode));
            }
        }
    }
}
