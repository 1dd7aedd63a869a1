/*
 * Connects the production module to the host application. During InitPlugin it registers menu,
 * toolbar and status-bar commands that route back to this object through ICommandManager, and it
 * registers row editors, import objects and diagram item types. It also hooks two load events so
 * that some objects are served from in-memory scheduler data or constants rather than read from
 * the database. Status decides per command name whether a command is enabled and visible, and
 * hides everything outside the production part; Execute dispatches by the same names to forms,
 * importers, schedulers and maintenance routines. The lazily loaded Options object is shared by
 * the status-bar click handlers and the Status cases that restore and display the current work
 * area, workplace, storage place, worker and master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Forms;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Controls;
using System.Drawing;
using Service;
using Calculation.Database.Service.Import;
using Calculation.Editors;
using Alneza.DiagramNet;
using Proizvodstvo.Plugin.Client.Diagram;
using Proizvodstvo.Plugin.Client.Import;
using Proizvodstvo.Plugin.Client.Shedule;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// The plugin and command manager for the production part. Every command created in InitPlugin
    /// passes this instance as its manager, so the string names used there must match the case
    /// labels in CanShowInContextMenu, Execute and Status exactly.
    /// </summary>
    public class ProizvodstvoPlugin : IPlugin, ICommandManager
    {
        /// <summary>
        /// Holds the instance that ran InitPlugin. It stays null until InitPlugin runs, and a later
        /// InitPlugin call on another instance replaces it.
        /// </summary>
        private static ProizvodstvoPlugin inst;

        /// <summary>
        /// When true, DatabaseHelper_GetLoadObject returns at once and every load goes through
        /// unchanged. It is internal static, so any class in this assembly can switch interception
        /// off for all loads.
        /// </summary>
        internal static bool DisableLoadObject = false;

        #region IPlugin Members

        /// <summary>
        /// Runs the UI-only registrations (commands, menus, status items) only when the application
        /// shows a UI. Editors, import objects, load-event hooks, the importer and the diagram
        /// types are registered in every mode, so non-UI runs still resolve these objects.
        /// </summary>
        void IPlugin.InitPlugin()
        {
            // Sets the static instance before anything else, so that Instance already returns this
            // object while the registrations and event hooks below run.
            inst = this;
            if (ApplicationOptions.ShowUI)
            {
                // Images are embedded resources of this assembly, addressed by this prefix plus a
                // file name, for example the prefix followed by "AutoPro.png".
                string resources = "Proizvodstvo.Plugin.Client.Resources.";

                // EditCalendar is the only command here loaded with the AutoPro image. Whether it
                // appears in a context menu is decided by CanShowInContextMenu, and its enabled
                // state by the Calendar-property check in Status.
                Command rashet = ServiceManager.Instance.MainForm.AddCommand("EditCalendar", "Открыть календарь", ImageHelper.LoadImage(this.GetType(), resources + "AutoPro.png"), false, null, true, null, false, null, this);
                    
                // Adds a toolbar at position 0,0 for the production module.
                DevExpress.XtraBars.Bar bar = ServiceManager.Instance.MainForm.AddToolStrip("ToolBar.Proizvodstvo", "Производство", new Point( 0, 0));
                // Creates three top-level menus. Only the Proizvodstvo menu button is used as a
                // parent below, and Status shows all three only while the production part is
                // active.
                Command mainmenu = ServiceManager.Instance.MainForm.AddCommand("Proizvodstvo", "Производство", null, true, null, false, null, false, null, this);
                Command sklmenu = ServiceManager.Instance.MainForm.AddCommand("Sklad", "Склад", null, true, null, false, null, false, null, this);
                Command ktpmenu = ServiceManager.Instance.MainForm.AddCommand("KTP", "КТП", null, true, null, false, null, false, null, this);
                // Looks up host commands by name and calls GetMenuButton on the result without a
                // null check. The host must therefore have registered App_Import, and likewise
                // Integrators, MainContent_Admin and Applications below, before this plugin
                // initialises.
                Command cmdimp = ServiceManager.Instance.MainForm.FindCommand("App_Import");

                // Each assignment to cmd only creates and registers a command under the host
                // import menu; the variable is overwritten every time and the command is reached
                // later by its name.
                Command cmd = ServiceManager.Instance.MainForm.AddCommand("PImportSolidworks", "Импорт из Solidworks", null, true, cmdimp.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PImportBraverio", "Импорт из Braverio", null, true, cmdimp.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PImportConstr", "Импорт конструкторского состава", null, true, cmdimp.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PImportTech", "Импорт технологического состава", null, true, cmdimp.GetMenuButton(), false, null, false, null, this);
                // These two import commands are created with different flag arguments from the
                // four above, and they are the ones CanShowInContextMenu shows when a grid is
                // active.
                cmd = ServiceManager.Instance.MainForm.AddCommand("PImportIzdelieTech", "Импорт МО", null, false, cmdimp.GetMenuButton(), true, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PImportIzdelieTechTree", "Импорт МО для дерева состава", null, false, cmdimp.GetMenuButton(), true, null, false, null, this);


                // Status shows PShedule only when there is no active scheduler data and PReShedule
                // only when there is, so at most one of the two is visible at a time.
                cmd = ServiceManager.Instance.MainForm.AddCommand("POpenChart", "Открыть график", null, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("POpenCustomChart", "Открыть историю", null, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PShedule", "Расчет расписания", null, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PReShedule", "Перерасчет расписания", null, true, mainmenu.GetMenuButton(), false, null, false, null, this);

                Command cmdi = ServiceManager.Instance.MainForm.FindCommand("Integrators");

                // This AddCommand overload takes one more bool than the calls above. The two Norms
                // commands go under the host Integrators menu, and Status keeps both of them
                // disabled and hidden.
                cmd = ServiceManager.Instance.MainForm.AddCommand("Pr1C_Norms", "Обновить данные по нормам из 1С", ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), true, true, cmdi.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("Pr1C_NormsKZ", "Обновить данные по КЗ из 1С", ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), true, true, cmdi.GetMenuButton(), false, null, false, null, this);
                // Order creation, the work-time timesheet and the visit journal go under the
                // production menu with the same image.
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCreateZakazs", "Сформировать заказы", ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PTabel", "Табель рабочего времени", ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PVisitorTabel", "Журнал посещений", ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), true, true, mainmenu.GetMenuButton(), false, null, false, null, this);

                // Status always sets Visible to false for these five commands, so they never show
                // as menu items. Each Status pass instead restores the saved selection for its
                // kind and pushes it to the matching status-bar item.
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCurrentUchastok", "Текущий участок", null, true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCurrentRabMesto", "Текущее раб. место", null, true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCurrentSklad", "Текущее место хранения", null, true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCurrentWorker", "Текущий рабочий", null, true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                cmd = ServiceManager.Instance.MainForm.AddCommand("PCurrentMaster", "Текущий мастер", null, true, true, mainmenu.GetMenuButton(), false, null, false, null, this);
                Command cmdm = ServiceManager.Instance.MainForm.FindCommand("MainContent_Admin");

                // The order-removal command sits under the host administration menu.
                cmd = ServiceManager.Instance.MainForm.AddCommand("PRemoveZakaz", "Удалить заказ", null, true, cmdm.GetMenuButton(), false, null, false, null, this);
                Command cmda = ServiceManager.Instance.MainForm.FindCommand("Applications");

                // This maintenance command sits under the host Applications menu. It writes its
                // results to files under the data path, which the PUpdateIzdelia and PUpdateZakazs
                // branches of Execute can read back.
                cmd = ServiceManager.Instance.MainForm.AddCommand("PGetIzdeliaLinks", "Сохранить изделия с пустыми заголовками",
                    ImageHelper.LoadImage(this.GetType(), resources + "S1.png"), 
                    true, true, cmda.GetMenuButton(), false, null, false, null, this);

            }
            // Registers the production row editor for the Row type. It runs outside the ShowUI
            // check, so it is present in non-UI modes as well.
            EditorHelper.Instance.AddEditor(typeof(Row), typeof(Editor.PRowEditor), new Editor.PRowEditor());
            // Each import object type is registered with a fresh instance of itself as its editor.
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFrom1CToPr), new DObjectImportFrom1CToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromSolidEdgeToPr), new DObjectImportFromSolidEdgeToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromGARVARENToPr), new DObjectImportFromGARVARENToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromBraverioToPr), new DObjectImportFromBraverioToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromSolidWorksToPr), new DObjectImportFromSolidWorksToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportMOToPr), new DObjectImportMOToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromCADToPr), new DObjectImportFromCADToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFrom1CSpecificationToPr), new DObjectImportFrom1CSpecificationToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFrom1CZakazSpecificationToPr), new DObjectImportFrom1CZakazSpecificationToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromConstrToPr), new DObjectImportFromConstrToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromTechToPr), new DObjectImportFromTechToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromGARVARENIzdelieToPr), new DObjectImportFromGARVARENIzdelieToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromGARVARENZakazSpecificationToPr), new DObjectImportFromGARVARENZakazSpecificationToPr());
            DObjectHelper.Instance.AddEditor(typeof(DObjectImportFromGARVARENZakazPocupToPr), new DObjectImportFromGARVARENZakazPocupToPr());

            // Both events are static, while the handlers are instance methods, so the static event
            // sources keep this plugin instance referenced for as long as the handlers stay
            // attached.
            ContentObjectRow.BeforeLoadObject +=new EventHandler(ContentObjectRow_BeforeLoadObject);
            DatabaseHelper.GetLoadObject += new LoadObjectEventHandler(DatabaseHelper_GetLoadObject);

            // The importer is always created, but Init runs only when an IERPConnector service is
            // registered; the "as" cast gives null for a service of another type, and then Init is
            // skipped.
            C1Importer importer = new C1Importer();
            Calculation.Database.Interfaces.IERPConnector erp = ServiceProvider.GetService(typeof(Calculation.Database.Interfaces.IERPConnector)) as Calculation.Database.Interfaces.IERPConnector;
            if (erp != null)
                importer.Init(erp);

            // Status-bar items are created only with a UI and outside simple mode. Their keys
            // ("Uchastok", "RabMesto", "Worker", "Master") are the same keys the PCurrent* cases
            // of Status pass to SetStatus, so those cases update these items.
            if (ApplicationOptions.ShowUI && !ApplicationOptions.SimpleMode)
            {
                IxsafenToolStripItem item = ServiceManager.Instance.MainForm.SetStatus("Uchastok", "", null, null);
                // Clicking an item opens a selection dialog through the matching handler below.
                item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClickUchastok);
                item.ToolTipText("Текущий участок");

                item = ServiceManager.Instance.MainForm.SetStatus("RabMesto", "", null, null);
                item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClickRabMesto);
                item.ToolTipText("Текущее раб. место");

                item = ServiceManager.Instance.MainForm.SetStatus("Worker", "", null, null);
                item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClickWorker);
                item.ToolTipText("Текущий рабочий");

                item = ServiceManager.Instance.MainForm.SetStatus("Master", "", null, null);
                item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClickMaster);
                item.ToolTipText("Текущий мастер");
            }

            // Registers the diagram item types for workplaces, work zones, areas, storage, racks,
            // shelves and cells with the diagram library's Document.
            Alneza.DiagramNet.Document.SetType(typeof(RabMestoDiagramItem));
            Alneza.DiagramNet.Document.SetType(typeof(RabZoneDiagramItem));
            Alneza.DiagramNet.Document.SetType(typeof(DynamicRabMestoDiagramItem));
            Alneza.DiagramNet.Document.SetType(typeof(UchastokDiagramItem));
            Alneza.DiagramNet.Document.SetType(typeof(SkladItem));
            Alneza.DiagramNet.Document.SetType(typeof(RackItem));
            Alneza.DiagramNet.Document.SetType(typeof(ShelfItem));
            Alneza.DiagramNet.Document.SetType(typeof(CellItem));
            
        }

        /// <summary>
        /// Shows a selection dialog over the Uchastok chapter. The result is cast with "as", so
        /// anything other than a Row is stored as null. The value is then saved to options and the
        /// status bar refreshed.
        /// </summary>
        void item_ItemClickUchastok(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Row r = API.SelectObject(Part.GetChapter("Uchastok")) as Row;
            Options.CurrentUchastok = r;
            Options.Save();
            ServiceManager.Instance.MainForm.UpdateStatus();
       }

        /// <summary>
        /// Same flow as the area handler, for the RabMesto chapter: select, store in options, save,
        /// refresh the status bar.
        /// </summary>
        void item_ItemClickRabMesto(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Row r = API.SelectObject(Part.GetChapter("RabMesto")) as Row;
            Options.CurrentRabMesto = r;
            Options.Save();
            ServiceManager.Instance.MainForm.UpdateStatus();
        }

        /// <summary>
        /// Same flow for the Master chapter.
        /// </summary>
        void item_ItemClickMaster(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Row r = API.SelectObject(Part.GetChapter("Master")) as Row;
            Options.CurrentMaster = r;
            Options.Save();
            ServiceManager.Instance.MainForm.UpdateStatus();
        }

        /// <summary>
        /// Same flow for the Worker chapter.
        /// </summary>
        void item_ItemClickWorker(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            //Выбор текущего рабочего
            Row r = API.SelectObject(Part.GetChapter("Worker")) as Row;
            Options.CurrentWorker = r;
            Options.Save();
            ServiceManager.Instance.MainForm.UpdateStatus();
        }
        /// <summary>
        /// Returns the instance recorded by InitPlugin, or null before InitPlugin has run.
        /// </summary>
        public static ProizvodstvoPlugin Instance
        {
            get
            {
                return inst;
            }
        }

        /// <summary>
        /// Intercepts database loads. For OperTime objects it serves rows from the active scheduler
        /// data; for the AnyZakazGuid order id it serves a constant. Setting Handled with a Result
        /// makes the load use that object; every other request passes through untouched.
        /// </summary>
        void DatabaseHelper_GetLoadObject(object sender, LoadObjectEventArgs e)
        {
            if (DisableLoadObject)
                return;
            if (e.Chapter.Type == "OperTime")
            {
                // GetActiveData is asked with true; when it returns null no scheduler data is
                // active and OperTime loads go to the database.
                ShedulerData s = ProizvodstvoHandler.Instance.GetActiveData(true);
                if (s != null)
                {
                    // The loop body does not use z, so each pass repeats the same lookup with the
                    // same id. The first hit returns, and with zero orders in the data no OperTime
                    // is served from memory even if its id is in the dictionaries.
                    foreach (PZakaz z in s.Zakazs)
                    {
                        // An empty id is never resolved from memory.
                        if (e.ObjectId != Guid.Empty)
                        {
                            // When PSchedule exists, its dictionary replaces the first result,
                            // even when the id was found in s.virtualOperTimes. For example, an id
                            // present only in s.virtualOperTimes resolves to null while PSchedule
                            // is not null.
                            POperTime ot = s.virtualOperTimes.ContainsKey(e.ObjectId) ? s.virtualOperTimes[e.ObjectId] : null;
                            if (s.PSchedule != null)
                                ot = s.PSchedule.virtualOperTimes.ContainsKey(e.ObjectId) ? s.PSchedule.virtualOperTimes[e.ObjectId] : null;

                            if (ot != null)
                            {
                                e.Handled = true;
                                // The result is a clone of the row held in the scheduler data,
                                // made with the arguments false and true, not the row object
                                // itself.
                                e.Result = ot.Row.Clone(false, true) as DBObject;
                                return;
                            }
                        }
                    }
                }
            }
            if (e.Chapter.Type == "Zakaz")
            {
                // Only the special any-order id is served here; every other order loads normally.
                if (e.ObjectId == PConsts.AnyZakazGuid)
                {
                    e.Handled = true;
                    e.Result = PConsts.AnyZakaz as DBObject;
                }
            }
        }

        /// <summary>
        /// Runs before a content row loads its object. For rows of the production part whose
        /// chapter type is Zakaz, it loads the row through RowLoader.LoadRowOld. The sender is cast
        /// with "as" and used without a null check, so only ContentObjectRow senders are expected.
        /// </summary>
        void ContentObjectRow_BeforeLoadObject(object sender, EventArgs e)
        {
            ContentObjectRow b = sender as ContentObjectRow;
            if (b.BaseRow.PartId == SystemConsts.ProizvodstvoPart  && b.BaseRow.ChapterElement.Type == "Zakaz")
            {
                RowLoader loader = new RowLoader();
                loader.LoadRowOld(b);
            }
        }

        #endregion

        #region IOptions Members

        /// <summary>
        /// Cached options. They are loaded once on first access and then reused by the click
        /// handlers and the PCurrent* cases of Status.
        /// </summary>
        private ProizvodstvoPluginOptions options;
        public ProizvodstvoPluginOptions Options
        {
            get
            {
                if (options == null)
                {
                    // BasePluginOptions.Load may yield null, for example when nothing was saved;
                    // defaults are created then. The direct cast throws if Load returns some other
                    // type. Plugin is set on the result in both cases.
                    options = (ProizvodstvoPluginOptions)BasePluginOptions.Load(this);
                    if (options == null)
                        options = new ProizvodstvoPluginOptions();
                    options.Plugin = this;
                }
                return options;
            }
        }
        /// <summary>
        /// Hands the host the same lazily loaded instance used by the rest of this class.
        /// </summary>
        object IPlugin.OptionsObject
        {
            get { return Options; }
        }

        Type IPlugin.OptionsType
        {
            get { return typeof(ProizvodstvoPluginOptions); }
        }

        #endregion

        string IPlugin.PluginName
        {
            get { return "Производство"; }
        }

        #region ICommandManager Members

        /// <summary>
        /// Shows only three commands in context menus, all under one rule: the active document
        /// window is a ContentForm whose grid is active. Any other command name, or any other
        /// window, gives false.
        /// </summary>
        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "EditCalendar":
                    bool canShow = false;
                    ContentForm cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                    if (cf != null)
                            canShow = cf.GridActive;
                    return canShow;
                case "PImportIzdelieTech":
                    canShow = false;
                    cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                    if (cf != null)
                            canShow = cf.GridActive;
                    return canShow;

                case "PImportIzdelieTechTree":
                    canShow = false;
                    cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                    if (cf != null)
                        canShow = cf.GridActive;
                    return canShow;

            }
            return false;
        }
        
        /// <summary>
        /// Dispatches a command by name. It returns true for every handled name, even when a branch
        /// ends up doing nothing. It returns false for unknown names, and for EditCalendar when
        /// there is no ContentForm or nothing is selected.
        /// </summary>
        bool ICommandManager.Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "PTabel":
                    // Opens the work-time timesheet as a floating docked control. The cast assumes
                    // the host main form is a Calculation.MainForm.
                    WorkerTabel.WorkerTabelForm t = new WorkerTabel.WorkerTabelForm(ServiceManager.Instance.MainForm);
                    (ServiceManager.Instance.MainForm as Calculation.MainForm).AddDockControl(t, DockState.Floating);
                    return true;
                case "PVisitorTabel":
                    // Looks up a designed form by the name "VisitorTabel" and opens it as a
                    // document.
                    Calculation.Controls.FormsDesigner.Controls.FormUserControl tt = FormManager.Instance.GetFormByName("VisitorTabel");
                    API.AddDocument(tt);
                    return true;
                case "Pr1C_Norms":
                    // Pre-fills the dialog code from the selection: if the first selected object
                    // is a Row of the Zakaz chapter, its Name becomes the code. For example, a
                    // selected order named "A-1" gives Code "A-1"; with no window, an empty
                    // selection or another row type, the code stays empty. Selection is expected
                    // to be a DBObjectList, because Count is read right after the cast.
                    IDBObjectSelected idb = ServiceManager.Instance.ActiveDocumentWindow as IDBObjectSelected;
                    string cod = "";
                    if (idb != null)
                    {
                        DBObjectList sel = idb.Selection as DBObjectList;
                        if (sel.Count > 0 && sel[0] is Row)
                        {
                            if ((sel[0] as Row).ChapterElement.Type == "Zakaz")
                                cod = Convert.ToString((sel[0] as Row)["Name"]);
                        }
                    }
                    GetObjectsDataForm gf = new GetObjectsDataForm();
                    gf.Code = cod;
                    gf.ShowDialog(ServiceManager.Instance.MainForm);
                    return true;
                case "Pr1C_NormsKZ":
                    idb = ServiceManager.Instance.ActiveDocumentWindow as IDBObjectSelected;
                    string cod1 = "";
                    if (idb != null)
                    {
                        DBObjectList sel = idb.Selection as DBObjectList;
                        if (sel.Count > 0 && sel[0] is Row)
                        {
                            if ((sel[0] as Row).ChapterElement.Type == "Zakaz")
                                cod1 = Convert.ToString((sel[0] as Row)["Name"]);
                        }
                    }
                    // Same pre-fill rule as the branch above; here the code goes to the form's
                    // constructor rather than a property.
                    GetZamenaCardForm gf2 = new GetZamenaCardForm(cod1);
                    gf2.ShowDialog(ServiceManager.Instance.MainForm);
                    return true;
                case "PCreateZakazs":
                    BaseChapterList chl = new BaseChapterList();
                    chl.Add(Part.GetChapter("Zakaz"));
                    // The dialog is dynamic, so ShowDialog, Selected and Row.RecreatePartias are
                    // resolved at run time, and a missing member throws at that point.
                    dynamic dl =
                                DialogManager.Instance.GetDialogByName("ConfigureZakazForm", false);
                    if (dl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        DBObjectList co = ((dynamic)dl).Selected;
                        // Orders are processed only when the dialog returned OK with at least one
                        // selected object; both recreate settings come from the dialog row, and
                        // messages are suppressed.
                        if (co != null && co.Count > 0)
                        {
                            PrTask pt = new PrTask();
                            ConfigureZakazSettings settings = new ConfigureZakazSettings();
                            settings.RecreatePartias = dl.Row.RecreatePartias;
                            settings.RecreatePartiasKolvo = dl.Row.RecreatePartiasKolvo;
                            settings.ShowMessages = false;
                            pt.Start(co, settings, true);
                        }
                    }
                    return true;
                // Opens calendar editing for every selected object of the active ContentForm.
                // Status already limits the command to selections whose chapter element has a
                // Calendar property.
                case "EditCalendar":
                    ContentForm form0 = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                    if (form0 != null)
                    {                        
                        if (form0.Selected.Count > 0)
                        {
                            CalendarHelper.Instance.EditRowsCalendar(new ObjectBaseList(form0.Selected ));
                            return true;
                        }
                    }
                    return false;
                case "POpenChart":
                    // With a selected or current Schedule row, opens that schedule through its
                    // dynamic Open; otherwise opens the general chart over the full DateTime
                    // range.
                    Row row5 = GetActiveSheduller();
                    if (row5 != null)
                        ((dynamic)row5).Open();
                    else
                        ShedullerGraphicForm.Open(true, DateTime.MinValue, DateTime.MaxValue);
                    return true;
                case "POpenCustomChart":
                    // Asks for a date range and opens the chart for it. DateTo is passed plus one
                    // day, so a range chosen as day 5 to day 5 reaches the chart as day 5 to day
                    // 6.
                    dynamic createDialog =
                                DialogManager.Instance.GetDialogByName("SelectChartDatesDlg", false);
                    if (createDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        ShedullerGraphicForm.Open(false, createDialog.Row.DateFrom, createDialog.Row.DateTo.AddDays(1));
                    return true;
                // Acts only when no scheduler form is active. A Schedule row found by
                // GetActiveSheduller runs its own dynamic Shedulle; otherwise a new Sheduler is
                // built with null data and the saved options and given the null form. With an
                // active form this branch does nothing and still returns true.
                case "PShedule":
                    Row row2 = null;
                    ShedullerGraphicForm shedullerGraphicForm = ProizvodstvoHandler.Instance.GetActiveSheduler(true);
                    ShedulerData sdata = null;
                    ShedulerOptions options = ShedulerData.LoadOptions();
                    if (shedullerGraphicForm == null)
                    {
                        row2 = GetActiveSheduller();
                        if (row2 != null)
                            ((dynamic)row2).Shedulle();
                        else
                        {
                            Sheduler sh = new Sheduler(sdata, options);
                            sh.Shedule(shedullerGraphicForm, true);
                        }
                    }
                    return true;
                // Recalculates against the active scheduler form. It starts from default options
                // and null data, takes the form's data and options when a form exists, reloads the
                // orders and recalculates PSchedule, and then runs a new Sheduler over the result.
                case "PReShedule":
                    row2 = null;
                    sdata = null;
                    options = new ShedulerOptions();
                    shedullerGraphicForm = ProizvodstvoHandler.Instance.GetActiveSheduler(true);
                    if (shedullerGraphicForm != null)
                    {
                        // Structure updates are locked while the data is reloaded.
                        // UnLockUpdateStructure sits in finally so the form is unlocked even when
                        // ReloadZakazs or CalculateData throws.
                        shedullerGraphicForm.LockUpdateStructure();
                        try
                        {
                            sdata = shedullerGraphicForm.sd;
                            options = shedullerGraphicForm.So;
                            sdata.ReloadZakazs();
                            if (sdata.PSchedule != null)
                            {
                                sdata.PSchedule.CalculateData();
                            }
                        }
                        finally
                        {
                            shedullerGraphicForm.UnLockUpdateStructure(false);
                        }
                    }
                    // The Sheduler runs after the lock is released. Without an active form it
                    // receives null data, default options and a null form.
                    Sheduler sh2 = new Sheduler(sdata, options);
                    sh2.Shedule(shedullerGraphicForm, true);
                    return true;
                // Loads every Izdelie link with parents and children and keeps those carrying
                // Flag2. It counts the kept links whose row has a nonzero parent id and collects
                // those parent ids once each. It then loads the Zakaz rows with those ids, prints
                // their code and caption, and saves the flagged links and the orders to files
                // under the data path.
                case "PGetIzdeliaLinks":
                    Query q = Query.CreateNormal("SELECT * FROM Izdelie.Izdelie");
                    q.LoadParents = true;
                    q.LoadChilds = true;
                    LinkList allLinks = q.LoadLinks();

                    LinkList brokenLinks = new LinkList();
                    foreach (Link l2 in allLinks)
                    {
                        if (l2.FlagExist(LinkFlags.Flag2))
                        {
                            brokenLinks.Add(l2);
                        }
                    }
                    int countall = allLinks.Count;
                    int count1 = brokenLinks.Count;
                    int count2 = 0;
                    API.PrintOutput("count1 = " + count1.ToString());
                    List<int> parentidsl = new List<int>();
                    // Example: three flagged links with parent ids 7, 7 and 0 give count2 = 2 and
                    // parentidsl = [7], because a zero parent is skipped and a repeated id is
                    // added only once, in first-seen order.
                    foreach (Link l2 in brokenLinks)
                    {
                        if (l2.Row.ParentObjId != 0)
                        {
                            count2++;
                        }
                        if (l2.Row.ParentObjId != 0 && !parentidsl.Contains(l2.Row.ParentObjId))
                            parentidsl.Add(l2.Row.ParentObjId);
                    }
                    API.PrintOutput("count2 = " + count2.ToString());
                    // The parent ids are passed as an array parameter for the IN clause; only
                    // Zakaz rows with those ids come back.
                    ObjectBaseList zs = Query.CreateNormal("SELECT * FROM Zakaz WHERE Id IN ?", parentidsl.ToArray()).LoadRows();
                    string text = "";
                    foreach (dynamic r in zs)
                    {
                        text += Environment.NewLine + r.Code + " ---  " + r.Caption;
                    }
                    string text2 = "";
                    API.PrintOutput(text);
                    foreach (dynamic r in zs)
                    {
                        if (r.Active)
                        {
                            text2 += Environment.NewLine + r.Code + " ---  " + r.Caption;
                        }
                    }
                    // These file names are the ones the PUpdateIzdelia branch reads
                    // (linksbroken.txt); the saved order list has the format the PUpdateZakazs
                    // branch loads.
                    SerializeHelper.Save(ApplicationOptions.DataPath + "linksbroken.txt", typeof(LinkList), brokenLinks);
                    SerializeHelper.Save(ApplicationOptions.DataPath + "zakazsbroken.txt", typeof(ObjectBaseList), zs);
                    return true;
                // Rechecks previously flagged links. It takes the ids from linksbroken.txt, drops
                // ids already in normalLinks.txt, queries each remaining id again, and appends
                // every link that no longer carries Flag2 to the normal list before rewriting the
                // file. Example: broken ids 1, 2 and 3 with 2 already normal means 1 and 3 are
                // queried; if only 3 is now unflagged, the file afterwards holds 2 and 3.
                case "PUpdateIzdelia":
                    Calculation.Database.LinkList l3 = SerializeHelper.Load(ApplicationOptions.DataPath + "linksbroken.txt", typeof(LinkList)) as LinkList;
                    LinkList l4 = new LinkList();
                    // Without an existing normalLinks.txt the branch starts from an empty list, so
                    // the first run checks every broken id.
                    if (System.IO.File.Exists(ApplicationOptions.DataPath + "normalLinks.txt"))
                        l4 = SerializeHelper.Load(ApplicationOptions.DataPath + "normalLinks.txt", typeof(LinkList)) as LinkList;
                    List<int> ids = new List<int>();
                    foreach (Calculation.Database.Link l in l3)
                    {
                        ids.Add(l.Id);
                    }
                    foreach (Calculation.Database.Link l in l4)
                    {
                        // The Contains guard keeps Remove to ids that are present; Remove drops
                        // one occurrence per matching normal link.
                        if (ids.Contains(l.Id))
                            ids.Remove(l.Id);
                    }
                    int foundcount = 0;
                    foreach (int id in ids)
                    {
                        // Each id is queried separately; a result that is null or not a Link is
                        // skipped by the check below.
                        Link l = Query.CreateNormal("SELECT * FROM Izdelie.Izdelie WHERE Links.Id = ?", id).LoadLinks().First as Link;
                        if (l != null && !l.FlagExist(LinkFlags.Flag2))
                        {
                            l4.Add(l);
                            foundcount++;
                        }
                    }
                    // Prints how many links were found on this run, then the size of the whole
                    // normal list that is written back.
                    API.PrintOutput("Найдено " + foundcount.ToString());
                    API.PrintOutput("Всего " + l4.Count.ToString());
                    SerializeHelper.Save(ApplicationOptions.DataPath + "normalLinks.txt", typeof(Calculation.Database.LinkList), l4);
                    return true;
                // Loads an order list from a file the user picks and, when it is not empty, runs
                // order processing with RecreatePartias off, RecreatePartiasKolvo on and messages
                // suppressed.
                case "PUpdateZakazs":
                    System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        ObjectBaseList zs2 = SerializeHelper.Load(fd.FileName, typeof(ObjectBaseList)) as ObjectBaseList;
                        if (zs2 != null && zs2.Count > 0)
                        {
                            PrTask pt = new PrTask();
                            ConfigureZakazSettings settings = new ConfigureZakazSettings();
                            settings.RecreatePartias = false;
                            settings.RecreatePartiasKolvo = true;
                            settings.ShowMessages = false;
                            pt.Start(zs2, settings, true);
                        }
                    }
                    return true;
                // Reads a link list from a user-picked file and compares it with the links that
                // carry Flag2 right now. For every link in the file whose id is still flagged, it
                // clears Flag2 on the link object read from the file and saves that object.
                case "PSaveIzdelia":
                    fd = new System.Windows.Forms.OpenFileDialog();
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        l4 = SerializeHelper.Load(fd.FileName, typeof(LinkList)) as LinkList;

                        Query q1 = Query.CreateNormal("SELECT * FROM Izdelie.Izdelie");
                        q1.LoadParents = true;
                        q1.LoadChilds = true;
                        LinkList allLinks1 = q1.LoadLinks();

                        LinkList brokenLinks1 = new LinkList();
                        foreach (Link l2 in allLinks1)
                        {
                            if (l2.FlagExist(LinkFlags.Flag2))
                            {
                                brokenLinks1.Add(l2);
                            }
                        }
                        int countall1 = allLinks1.Count;
                        int count11 = brokenLinks1.Count;

                        // ids is rebuilt from the fresh query here, so only links that are flagged
                        // at this moment are reset.
                        ids = new List<int>();
                        foreach (Calculation.Database.Link l in brokenLinks1)
                        {
                            ids.Add(l.Id);
                        }
                        foreach (Calculation.Database.Link l in l4)
                        {
                            if (ids.Contains(l.Id))
                            {
                                l.ResetFlag(LinkFlags.Flag2);
                                l.Save();
                            }
                        }

                    }
                    return true;
                // Each of the four plain import commands creates its importer and calls Import
                // with no context from the active window.
                case "PImportSolidworks":
                    ImporterFromSolidworks ifsld = new ImporterFromSolidworks();
                    ifsld.Import();
                    return true;
                case "PImportBraverio":
                    ImporterFromBraverio ifkpms = new ImporterFromBraverio();
                    ifkpms.Import();
                    return true;
                case "PImportConstr":
                    ImporterConstrSostav ifc = new ImporterConstrSostav();
                    ifc.Import();
                    return true;
                case "PImportTech":
                    ImporterTechSostav ift = new ImporterTechSostav();
                    ift.Import();
                    return true;
                // Imports from the active grid when the first selected row is an Izdelie row. Only
                // the first row's type is checked, yet the whole selection is passed on; false
                // here versus true in the tree variant below is the only difference between the
                // two commands.
                case "PImportIzdelieTech":
                    ift = new ImporterTechSostav();
                    if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
                    {
                        ContentForm cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                        if (cf.GridActive)
                        {
                            Row r = (ServiceManager.Instance.ActiveDocumentWindow as ContentForm).Selected.First as Row;
                            if (r != null && r.ChapterElement.Type == "Izdelie")
                            {
                                ift.ImportIzdelie(new ObjectBaseList((ServiceManager.Instance.ActiveDocumentWindow as ContentForm).Selected), false);
                            }
                        }
                    }
                    return true;
                case "PImportIzdelieTechTree":
                    ift = new ImporterTechSostav();
                    if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
                    {
                        ContentForm cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                        if (cf.GridActive)
                        {
                            Row r = (ServiceManager.Instance.ActiveDocumentWindow as ContentForm).Selected.First as Row;
                            if (r != null && r.ChapterElement.Type == "Izdelie")
                            {
                                ift.ImportIzdelie(new ObjectBaseList((ServiceManager.Instance.ActiveDocumentWindow as ContentForm).Selected), true);
                            }
                        }
                    }
                    return true;
                // Lets the user pick orders to remove. Several orders go to the list overload of
                // Remove; a single order goes to the Row overload with true. An empty or null
                // result removes nothing.
                case "PRemoveZakaz":
                    ObjectBaseList ind = API.SelectObjects(Part.GetChapter("Zakaz"));
                    if (ind != null)
                    {
                        if (ind.Count > 0)
                        {
                            ZakazRemover zakR = new ZakazRemover();
                            if (ind.Count > 1)
                                zakR.Remove(ind);
                            else
                                zakR.Remove(ind.First as Row, true);
                        }
                    }
                    return true;
            }
            return false;
        }

        

        /// <summary>
        /// Finds a Schedule row to act on: first the first globally selected item, then the current
        /// object of an active CardViewForm. It returns null when neither is a Row of the Schedule
        /// chapter, and later selected items are never looked at.
        /// </summary>
        private Row GetActiveSheduller()
        {
            DBObjectList sel = Calculation.Controls.Interfaces.ISelectedItemsService.SelectedItems;
            Row row = null;
            if (sel != null && sel.Count > 0)
            {
                Row rr = sel.First as Row;
                if (rr != null && rr.ChapterElement.Type == "Schedule")
                {
                    row = rr;
                }
            }
            if (row == null && ServiceManager.Instance.ActiveDocumentWindow is Calculation.Controls.Forms.CardViewForm)
            {
                Row rr = (ServiceManager.Instance.ActiveDocumentWindow as Calculation.Controls.Forms.CardViewForm).CurrentObject as Row;
                if (rr != null && rr.ChapterElement.Type == "Schedule")
                {
                    row = rr;
                }
            }
            return row;
        }

        /// <summary>
        /// Sets Enabled and Visible for each command. When there is no schema, no active part, or
        /// the active part is not the production part, every command is disabled and hidden. Past
        /// that check the active part is always the production part, so the ActivePart comparisons
        /// in the cases below are always true.
        /// </summary>
        bool ICommandManager.Status(ICommand sender)
        {
            if (DataSchema.Instance == null || DataSchema.Instance.ActivePart == null || DataSchema.Instance.ActivePart.Id != SystemConsts.ProizvodstvoPart)
            {
                sender.Enabled = false;
                sender.Visible = false;
                return true;
            }
            bool ok = true;
            bool vis = true;
            switch (sender.CommandName)
            {
                case "PRemoveZakaz":
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PImportSolidworks":
                    sender.Enabled = ok;
                    // Visibility depends only on the application's script code being exactly "RT".
                    sender.Visible = ApplicationOptions.ScriptCode == "RT";
                    return true;
                case "PImportBraverio":
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PImportConstr":
                    // The importer decides both visibility and caption, so this command can change
                    // label between Status calls.
                    ImporterConstrSostav impc = new ImporterConstrSostav();
                    sender.Visible = impc.CanImport();
                    sender.Caption = impc.GetCaption();
                    sender.Enabled = ok;
                    return true;
                case "PImportTech":
                    ImporterTechSostav impt = new ImporterTechSostav();
                    sender.Visible = impt.CanImport();
                    sender.Caption = impt.GetCaption();
                    sender.Enabled = ok;
                    return true;
                case "PImportIzdelieTech":
                    // The command starts hidden; it becomes visible, captioned and enabled only
                    // for an active grid whose first selected row is an Izdelie row, and then only
                    // if the importer accepts that row.
                    impt = new ImporterTechSostav();
                    sender.Visible = false;
                    ok = true;
                    if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
                    {
                        ContentForm cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                        if (cf.GridActive)
                        {
                            Row r = cf.Selected.First as Row;
                            if (r != null && r.ChapterElement.Type == "Izdelie")
                            {
                                sender.Visible = impt.CanImportIzdelie(r);
                                sender.Caption = impt.GetCaption(r, false);
                                sender.Enabled = ok;
                            }
                        }
                    }
                    return true;
                case "PImportIzdelieTechTree":
                    // Same rule as PImportIzdelieTech, with the tree flag set to true for both the
                    // import check and the caption.
                    impt = new ImporterTechSostav();
                    sender.Visible = false;
                    ok = true;
                    if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
                    {
                        ContentForm cf = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                        if (cf.GridActive)
                        {
                            Row r = cf.Selected.First as Row;
                            if (r != null && r.ChapterElement.Type == "Izdelie")
                            {
                                sender.Visible = impt.CanImportIzdelie(r, true);
                                sender.Caption = impt.GetCaption(r, true);
                                sender.Enabled = ok;
                            }
                        }
                    }
                    return true;
                // This name is always kept hidden while enabled.
                case "PImportSolidEdge":
                    sender.Enabled = ok;
                    sender.Visible = false;
                    return true;
                // The four file-based maintenance commands are always enabled and visible inside
                // the production part.
                case "PSaveIzdelia":
                case "PGetIzdeliaLinks":
                case "PUpdateIzdelia":
                case "PUpdateZakazs":
                    ok = true;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                // Stays visible but is enabled only when the first selected object belongs to a
                // Chapter whose element has a Calendar property; no window, an empty selection or
                // a non-chapter object leaves it disabled.
                case "EditCalendar":
                    ContentForm form0 = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
                    ok = false;
                    if (form0 != null)
                    {
                        if (form0.Selected.Count > 0)
                        {
                            ObjectBase ob = form0.Selected[0] as ObjectBase;
                            if (ob != null)
                            {
                                if (ob.Chapter is Chapter)
                                {
                                    ok = ((ob.Chapter as Chapter).ChapterElement.Properties["Calendar"] != null);
                                }
                            }
                        }
                    }
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "Proizvodstvo":
                    // Given the gate at the top of this method, this comparison is always true
                    // here, so the menu is always enabled and shown.
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "Sklad":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "KTP":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "POpenChart":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PTabel":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PVisitorTabel":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "POpenCustomChart":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                // The second assignment replaces the first, so this command is always disabled and
                // hidden; the Pr1C_NormsKZ case below does the same.
                case "Pr1C_Norms":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    ok = false;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "Pr1C_NormsKZ":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    ok = false;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PCreateZakazs":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PShedule":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    // Depends on active scheduler data: PShedule is enabled and visible only when
                    // GetActiveData returns null, and PReShedule below only when it does not.
                    ShedulerData sd = ProizvodstvoHandler.Instance.GetActiveData(true);
                    ok = sd == null;
                    vis = sd == null;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                case "PReShedule":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = ok;
                    sd = ProizvodstvoHandler.Instance.GetActiveData(true);
                    ok = sd != null;
                    vis = sd != null;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    return true;
                // Never visible. It restores the area from its saved id only while CurrentUchastok
                // is null; once a row is held it is not reloaded. It then shows the row on the
                // Uchastok status item with the chapter image.
                case "PCurrentUchastok":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = false;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    if (ok)
                    {
                        if (Options.CurrentUchastok == null)
                        {
                            if (Options.CurrentUchastokId != Guid.Empty)
                            {
                                Options.CurrentUchastok =  Part.GetChapter("Uchastok").LoadObject(Options.CurrentUchastokId) as Row;
                            }
                        }
                        ServiceManager.Instance.MainForm.SetStatus("Uchastok", "", Part.GetChapter("Uchastok").Image as Image, Options.CurrentUchastok);
                    }
                    return true;
                // The same restore-and-show pattern for the storage place. As with the area, there
                // is no fallback when no id is saved, so the status item gets a null object.
                case "PCurrentSklad":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = false;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    
                    if (ok)
                    {
                        if (Options.CurrentSklad == null)
                        {
                            if (Options.CurrentSkladId != Guid.Empty)
                                Options.CurrentSklad = Part.GetChapter("Sklad").LoadObject(Options.CurrentSkladId) as Row;
                        }
                        ServiceManager.Instance.MainForm.SetStatus("Sklad", "", Part.GetChapter("Sklad").Image as Image, Options.CurrentSklad);
                    }
                    return true;
                case "PCurrentRabMesto":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = false;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    if (ok)
                    {
                        if (Options.CurrentRabMesto == null)
                        {
                            // Unlike area and storage, a workplace with no saved id falls back to
                            // GetDefaultRabMesto, called dynamically on the Options chapter.
                            if (Options.CurrentRabMestoId != Guid.Empty)
                                Options.CurrentRabMesto = Part.GetChapter("RabMesto").LoadObject(Options.CurrentRabMestoId) as Row;
                            else
                                Options.CurrentRabMesto = ((dynamic)Part.GetChapter("Options")).GetDefaultRabMesto();
                        }
                        ServiceManager.Instance.MainForm.SetStatus("RabMesto", "", Part.GetChapter("RabMesto").Image as Image, Options.CurrentRabMesto);
                    }
                    return true;
                case "PCurrentWorker":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = false;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    if (ok)
                    {
                        if (Options.CurrentWorker == null)
                        {
                            // A saved worker id is loaded; without one, the Options chapter
                            // supplies GetDefaultWorker.
                            if (Options.CurrentWorkerId != Guid.Empty)
                                Options.CurrentWorker = Part.GetChapter("Worker").LoadObject(Options.CurrentWorkerId) as Row;
                            else
                                Options.CurrentWorker = ((dynamic)Part.GetChapter("Options")).GetDefaultWorker();
                        }
                        ServiceManager.Instance.MainForm.SetStatus("Worker", "", Part.GetChapter("Worker").Image as Image, Options.CurrentWorker);
                    }
                    return true;
                case "PCurrentMaster":
                    ok = DataSchema.Instance.ActivePart.Id == SystemConsts.ProizvodstvoPart;
                    vis = false;
                    sender.Enabled = ok;
                    sender.Visible = vis;
                    if (ok)
                    {
                        if (Options.CurrentMaster == null)
                        {
                            // A saved master id is loaded; without one, the Options chapter
                            // supplies GetDefaultMaster.
                            if (Options.CurrentMasterId != Guid.Empty)
                                Options.CurrentMaster = Part.GetChapter("Master").LoadObject(Options.CurrentMasterId) as Row;
                            else
                                Options.CurrentMaster = ((dynamic)Part.GetChapter("Options")).GetDefaultMaster();
                        }
                        ServiceManager.Instance.MainForm.SetStatus("Master", "", Part.GetChapter("Master").Image as Image, Options.CurrentMaster);
                    }
                    return true;
            }
            // Unknown command names are left unchanged and reported as not handled.
            return false;
        }
        #endregion
    }
}
