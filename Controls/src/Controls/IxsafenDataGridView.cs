/*
 * Hosts an object grid inside a user control that has a toolbar and a status strip. Named toolbar
 * commands run through two methods: Execute performs the action, and Status sets each command's
 * visibility, enabled state, checked mark and submenu contents. Displayed rows flow from RowSource
 * through CreateGridRowSource, which filters by version, parent, the selected filter and the
 * button filters before assigning Grid.RowSource, unless a NeedGridRowSource handler supplies the
 * rows instead. LoadGridSetting reads per-chapter view settings from the current user's properties
 * when Chapter changes, and SaveGridSettings writes them back after toggles. Before and After
 * events let a host intercept creating, adding and deleting objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

using Service;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using Calculation.Database.Service;
using Calculation.Database.Interfaces;
using Calculation.Controls.Interfaces;
using Calculation.Controls.Filters;
using Calculation.Controls.Dialogs;
using Calculation.BaseControls;

namespace Calculation.Controls
{
    /// <summary>
    /// Контрол таблицы для отображения объектов.
    /// </summary>
    public class IxsafenDataGridView : IxsafenUserControl, ISupportInitialize, IShowCard, ISelectedItems, IGridDBFilter
    {
        /// <summary>
        /// Filter currently picked in the toolbar combo. It is read through SelectedFilter, which
        /// hides it while CanFilterRows is false. SetGridFilter sets it, and LoadGridSetting
        /// restores it.
        /// </summary>
        IGridFilter selFilter;
        /// <summary>
        /// Per-chapter view settings. LoadGridSetting creates this object whenever a non-null
        /// chapter is assigned, and SaveGridSettings writes into it, so saving relies on a load
        /// having happened first.
        /// </summary>
        ChapterViewOptions chapterViewOptions;

        /// <summary>
        /// Chapter assigned explicitly. While it is null, the Chapter getter falls back to the
        /// chapter of the first object in RowSource.
        /// </summary>
        BaseChapter chapter;
        /// <summary>
        /// When set, the grid shows the values of a multi-valued property. Add and Remove then
        /// change the property through this object and reload RowSource from it.
        /// </summary>
        MultiValueObjectBase multiValue;

        /// <summary>
        /// Handlers for NeedGridRowSource. While any are attached, ReCreateGridRowSource raises
        /// them instead of building the filtered list locally, and the Refresh command rebuilds
        /// instead of only repainting.
        /// </summary>
        EventHandler needGridRowSource;
        public ObjectsGridView Grid;

        private bool openCardForAllSelected = false;

        /// <summary>
        /// Checked state of each Status.* command, keyed by "chapter caption/command name". It is
        /// persisted through UncheckedStatusList, and Grid_CustomRowFilter reads it to hide rows
        /// per status.
        /// </summary>
        StatusCommandCheckedHelper dictStatusCommandChecked = new StatusCommandCheckedHelper();

        private bool showCreateDialog = true;
        private bool addMode = false;
        private bool useCachedRows = true;
        /// <summary>
        /// Backing field of UseCachedObject, not of IShowCard.ShowCachedCard, which has its own
        /// field below.
        /// </summary>
        private bool showCachedCard = false;
        private List<IGridFilter> filters = new List<IGridFilter>();
        private List<IGridButtonFilter> buttonFilters = new List<IGridButtonFilter>();
        private bool showBaseVersions = false;
        private bool showNonActualVersions = true;
        private bool showActualVersions = false;
        private bool showToolbar = true;
        private bool showHaveParent = false;
        /// <summary>
        /// Unfiltered source list. The grid displays the filtered list that CreateGridRowSource
        /// derives from it. The control listens to this list's StructureChanged event while the
        /// list is assigned.
        /// </summary>
        private DBObjectList rowsource = null;
        private bool filterRows = true;
        /// <summary>
        /// When true, a new filtered list is built for the grid. When false, the grid receives the
        /// source list itself and SelectedFilter is applied row by row in Grid_CustomRowFilter.
        /// </summary>
        private bool needCreateGridRowSource = true;
        private bool showStatus = true;
        private bool openCardModal = true;
        private VisibleDataControlCommandEnum visibleCommandEnum = VisibleDataControlCommandEnum.All;
        /// <summary>
        /// Backing field of the explicit IShowCard.ShowCachedCard. Like UseCachedObject, its setter
        /// also pushes the value to Grid.UseCachedObject.
        /// </summary>
        private bool iShowCardShowCachedCard = false;
        private IContainer components = null;

        /// <summary>
        /// Конструктор класса <see cref="IxsafenDataGridView"/>
        /// </summary>
        public IxsafenDataGridView()
        {
            // InitializeComponent creates Grid, so it must run before any line below touches Grid.
            InitializeComponent();

            // Commands and status-strip items are created only at run time, so the designer shows
            // a bare grid.
            if (!DesignMode)
            {
                // Editing is switched off at run time even though InitializeComponent enables it.
                // The EnableEditing property can switch it back on.
                this.Grid.EnableEditing = false;
                // The standard context menu is dropped. The row popup is shown instead from the
                // grid's PopupMenuShowing handler, and only for data cells.
                this.ContextMenuStrip = null;

                // The names registered here are the keys that Execute and Status switch on, so
                // renaming a command needs matching changes in both methods.
                AddCommand("BaseVersions", "Отображать только базовые версии", IxsafenIcons.BaseVersion);
                AddCommand("ActualVersion", "Отображать только актуальные версии", IxsafenIcons.ActualVersion);
                AddCommand("HaveParent", "Отображать объекты с заданным родительским объектом", IxsafenIcons.HaveParentObject);

                AddCommand("Add", "Добавить", ImageLoader.LoadImage("addd16.png"),
                    true, false, true, null);

                AddCommand("Remove", "Удалить", ImageLoader.LoadImage("remove16.png"));
                AddCommand("MoveUp", "Вверх", ImageLoader.LoadImage("up.png"));
                AddCommand("MoveDown", "Вниз", ImageLoader.LoadImage("down.png"));
                AddCommand("SelectColumns", "Настроить столбцы", IxsafenIcons.FilterImage);
                AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("refresh16.png"));
                AddCommand("Recalculate", "Пересчитать", ImageLoader.LoadImage("calculator.png"));
                AddCommand("Find", "Найти", ImageLoader.LoadImage("findGrid.png"));
                AddCommand("Filter", "Фильтр", ImageLoader.LoadImage(""), true, typeof(BarEditItem), false, true, null);
                AddCommand("FilterOptions", "Настройки фильтра", ImageLoader.LoadImage("gear.png"));
                // Ctrl+A is attached to SelectAll. Status enables the hotkey only while focus is
                // inside this control.
                Command selall = AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true, false, false, null);
                selall.HotKey = Keys.Control | Keys.A;
                AddCommand("OpenCard", "Свойства объекта", ImageLoader.LoadImage("Card16.png"), 
                    true, false, true, null);

                // CreateReport, CreateDocument and CustomAction are submenus. Status clears and
                // refills their entries on every pass from the current chapter and selection.
                AddCommand("CreateReport", "Создать отчет",
                    ImageLoader.LoadImage("CreateReport16.png"), true, typeof(BarSubItem), false, true, null);

                AddCommand("CreateDocument", "Создать документ",
                    ImageLoader.LoadImage("CreateDocument16.png"), true, typeof(BarSubItem), false, true, null);

                AddCommand("CustomAction", "Выполнить",
                    ImageLoader.LoadImage("actions16.png"), true, typeof(BarSubItem), false, true, null);

                AddCommand("Print", "Печать", ImageLoader.LoadImage("print.png"));
                AddCommand("ToExcel", "Передать в Excel", ImageLoader.LoadImage("Doc-Excel.png"));

                UpdateStatus();

                // These three items are later reached by position: index 0 holds the total, 1 the
                // selected count and 2 the checked count. CreateGridRowSource and
                // UpdateStatusStrip write to them by index and depend on this order.
                statusStrip.AddItem(new IxsafenToolStripItem("", null));
                statusStrip.AddItem(new IxsafenToolStripItem("", null));
                statusStrip.AddItem(new IxsafenToolStripItem("", null));

                (Grid.ColumnView as GridView).PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(ContentFormGrid_PopupMenuShowing);
            }
        }

        /// <summary>
        /// Finds a status-strip item by Name and updates its glyph, caption and payload. If no item
        /// matches, a new one is created and appended. The loop does not stop early, so when
        /// several items share the name, the last one wins.
        /// </summary>
        public void SetStatus(string name, string text, Image image, object item)
        {
            IxsafenToolStripItem psi = null;
            foreach (BarItemLink l in statusStrip.ItemLinks)
            {
                if (l.Item.Name == name)
                {
                    psi = l.Item as IxsafenToolStripItem;
                }
            }
            if (psi == null)
            {
                // The new item receives its Name below, so a later call with the same name finds
                // and reuses it instead of adding another.
                psi = new IxsafenToolStripItem(text, item);
                statusStrip.AddItem(psi);
            }
            psi.Glyph = image;
            psi.Caption = text;
            psi.Name = name;
            psi.Item = item;
        }

        /// <summary>
        /// Opens the context menu only when the right-click lands on a data cell. Clicks on
        /// headers, group rows or empty space open nothing from this handler.
        /// </summary>
        void ContentFormGrid_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            GridView view = sender as GridView;
            GridHitInfo hi = view.CalcHitInfo(e.Point);
            if (hi.InRowCell)
            {
                // e.Point is relative to the grid, so it is converted to screen coordinates before
                // the popup is placed.
                contextMenu.ShowPopup(ck, view.GridControl.PointToScreen(e.Point));
            }
        }

        /// <summary>
        /// Открывать карточку для всех выделенных объектов.
        /// </summary>
        public bool OpenCardForAllSelected
        {
            get { return openCardForAllSelected; }
            set { openCardForAllSelected = value; }
        }

        /// <summary>
        /// Показывать пользователю диалог создания объекта. Полезно для созданный объектов.
        /// </summary>
        public bool ShowCreateDialog
        {
            get { return showCreateDialog; }
            set { showCreateDialog = value; }
        }

        /// <summary>
        /// Выполняет команду <param name="sender"/> 
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public override bool Execute(Command sender)
        {
            // Dispatches on CommandName, and every handled case returns true. Unknown names are
            // tried first against the Status. and ButtonFilter. prefixes, then offered to the
            // custom grid viewer, and finally passed to the base class.
            switch (sender.CommandName)
            {
                case "BaseVersions":
                    {
                        // The setter clears ShowActualVersions when this mode turns on, so the two
                        // modes exclude each other. The settings are saved before the list is
                        // rebuilt.
                        ShowBaseVersions = !ShowBaseVersions;
                        SaveGridSettings();
                        ReCreateGridRowSource();
                        UpdateStatus();
                        return true;
                    }
                case "NonActualVersion":
                    {
                        // This toggle only saves the settings and refreshes command state.
                        // CreateGridRowSource does not read ShowNonActualVersions, so the grid
                        // list is not rebuilt here.
                        ShowNonActualVersions = !ShowNonActualVersions;

                        SaveGridSettings();
                        UpdateStatus();

                        return true;
                    }
                case "ActualVersion":
                    {
                        ShowActualVersions = !ShowActualVersions;

                        SaveGridSettings();
                        ReCreateGridRowSource();
                        UpdateStatus();

                        return true;
                    }
                case "HaveParent":
                    {
                        // SaveGridSettings does not store ShowHaveParent, so this toggle lasts
                        // only for the life of the control.
                        ShowHaveParent = !ShowHaveParent;
                        ReCreateGridRowSource();
                        UpdateStatus();
                        return true;
                    }
                case "Print":
                    {
                        Grid.Print();
                        return true;
                    }
                case "ToExcel":
                    {
                        Grid.ExportToXLS();
                        return true;
                    }
                case "MoveUp":
                    {
                        MoveUp();
                        return true;
                    }
                case "MoveDown":
                    {
                        MoveDown();
                        return true;
                    }
                case "Add":
                    {
                        // For a selection chapter, new objects are created in the chapter it
                        // selects from, not in the selection chapter itself.
                        BaseChapter ch = Chapter;
                        if (ch is SelectionChapter)
                            ch = (ch as SelectionChapter).ChapterForSelection;

                        ObjectEventArgs e = new ObjectEventArgs();
                        // BeforeCreateObject lets a host take over the whole command. If the host
                        // sets Handled, the creation branch is skipped and the objects it returns
                        // in e.Objects are merged into RowSource further down, unless it also sets
                        // Cancel.
                        OnBeforeCreateObject(e);
                        if (!e.Handled)
                        {
                            // The chapter of the first selected object overrides the grid's
                            // chapter. For example, with a row of chapter X selected, Add creates
                            // an object of chapter X.
                            if (Selected.Count > 0)
                                ch = (Selected[0] as ObjectBase).Chapter;

                            if (ch != null)
                            {
                                bool repeat = true;
                                // The loop runs again while the dialog returns Retry, so the user
                                // can add several objects in a row. OK, or any other result, ends
                                // the loop.
                                while (repeat)
                                {
                                    ObjectBase newobj = null;
                                    ObjectBaseList objs = null;

                                    // In add mode, or when a multi-value property is bound, the
                                    // user picks existing objects instead of creating a new one.
                                    if (AddMode || MultiValue != null)
                                    {
                                        // ссылка
                                        PropertyTemplate pt = MultiValue == null ? null : MultiValue.Owner.GetPropertyTemplate(MultiValue.PropertyName);

                                        ObjectEventArgs edummy = new ObjectEventArgs();
                                        OnBeforeObjectCreated(edummy);
                                        // A BeforeObjectCreated handler that sets Handled supplies
                                        // the objects itself, and the selection dialog is skipped.
                                        if (edummy.Handled)
                                            objs = edummy.Objects;
                                        else
                                            objs = pt == null ? API.SelectObjects(ch, "") : API.SelectObjects(pt.PropertyChapters, "");

                                        // A cancelled selection leaves objs null, and the loop
                                        // exits without adding anything. Only the first picked
                                        // object becomes newobj, but in multi-value mode all of
                                        // objs are added.
                                        if (objs != null)
                                            newobj = objs.First;
                                        else
                                            break;
                                    }
                                    else
                                    {
                                        // The fresh object is checked out before the
                                        // BeforeObjectCreated handlers receive it, so they can
                                        // fill in its values.
                                        newobj = ch.CreateObject();
                                        newobj.SetCheckOut();

                                        ObjectEventArgs edummy = new ObjectEventArgs(newobj);
                                        OnBeforeObjectCreated(edummy);

                                        if (ch is Chapter)
                                        {
                                            ChapterElement ce = (ch as Chapter).ChapterElement;
                                            if (ce != null)
                                            {
                                                // A creation script takes precedence. Without a
                                                // script, a configured creation property makes the
                                                // user pick that property's value before the dialog
                                                // opens.
                                                if (ce.Options.CreationObjectScript != string.Empty)
                                                {
                                                    ce.ExecuteScriptMethod(ce.Options.CreationObjectScript, newobj);
                                                }
                                                else
                                                {
                                                    if (ce.Options.CreeationObjectProperty != string.Empty &&
                                                        ce.Properties[ce.Options.CreeationObjectProperty] != null)
                                                    {
                                                        BaseChapter prch = ce.Properties[ce.Options.CreeationObjectProperty].PropertyChapter;
                                                        if (prch != null)
                                                        {
                                                            ObjectBase ob = API.SelectObject(prch, false, "");
                                                            // Cancelling this pick ends the whole Add command at
                                                            // once. The new object is then neither saved nor put
                                                            // into RowSource.
                                                            if (ob == null)
                                                                return true;

                                                            (newobj as Row)[ce.Options.CreeationObjectProperty] = ob;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // res starts as OK, so when the dialog is suppressed the
                                    // object is added as if the user had confirmed it.
                                    DialogResult res = DialogResult.OK;
                                    using (RowDialog dialog = new RowDialog(newobj))
                                    {
                                        // The create dialog is shown only for freshly created
                                        // objects, never for picked ones, and only while
                                        // ShowCreateDialog is true.
                                        if (ShowCreateDialog && ! AddMode && MultiValue == null)
                                        {
                                            res = dialog.ShowDialog(this);
                                        }

                                        if (res == DialogResult.OK || res == DialogResult.Retry)
                                        {
                                            // With row caching off, the object is written at once
                                            // and the dialog's edits are saved. With caching on,
                                            // the object is only placed in RowSource.
                                            if (!UseCachedRows && !AddMode && MultiValue == null)
                                            {
                                                newobj.Create(true);
                                                dialog.Save();
                                            }

                                            if (MultiValue != null)
                                            {
                                                // In multi-value mode the picked objects go into the
                                                // property, and RowSource is reloaded from the
                                                // property's values, which rebuilds the grid list. A
                                                // BeforeObjectAdded handler can veto this by setting
                                                // Cancel.
                                                ObjectEventArgs evdummy = new ObjectEventArgs(objs);
                                                OnBeforeObjectAdded(evdummy);
                                                if (!evdummy.Cancel)
                                                {
                                                    if (objs != null)
                                                        MultiValue.AddValues(objs);
                                                    RowSource = MultiValue.Objects;
                                                }
                                            }
                                            else
                                            {
                                                ObjectEventArgs evdummy = new ObjectEventArgs(newobj);
                                                OnBeforeObjectAdded(evdummy);
                                                if (!evdummy.Cancel)
                                                {
                                                    // The list is created on demand, so adding works
                                                    // even when no RowSource was ever assigned.
                                                    if (RowSource == null)
                                                        RowSource = new DBObjectList();

                                                    RowSource.Add(newobj);
                                                }
                                            }
                                            // The new object becomes the only selection, even when
                                            // a BeforeObjectAdded handler cancelled adding it to
                                            // RowSource.
                                            Selected = new DBObjectList(newobj);
                                            if (res == DialogResult.OK)
                                            {
                                                repeat = false;

                                                // Only rows whose chapter element has the
                                                // OpenAfterCreation flag are opened, only after OK
                                                // (not Retry), and never in add mode.
                                                if (newobj is Row && !AddMode)
                                                {
                                                    if ((newobj as Row).ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.OpenAfterCreation))
                                                    {
                                                        API.Open(newobj);
                                                    }
                                                }
                                            }

                                            // The grid is told about the change on every pass
                                            // through the loop, including Retry passes.
                                            Grid.OnChanged();
                                        }
                                        else
                                            repeat = false;
                                    }
                                }
                            }
                        }
                        else if (!e.Cancel)
                        {
                            // Objects supplied by the host are appended only when they are not
                            // already in RowSource, so returning existing rows does not duplicate
                            // them. AfterObjectAdded fires even when e.Objects is null.
                            if (e.Objects != null)
                            {
                                foreach (DBObject o in e.Objects)
                                {
                                    if (RowSource == null)
                                        RowSource = new DBObjectList();

                                    if (!RowSource.Contains(o))
                                        RowSource.Add(o);
                                }

                                Selected = new DBObjectList(e.Objects);

                                Grid.OnChanged();
                            }

                            OnAfterObjectAdded(e);
                        }
                        return true;
                    }
                case "Remove":
                    {
                        // The lock taken here is always released in the finally block, even if a
                        // handler, the question dialog or a Delete call throws.
                        DBMessagesService.Lock(false);
                        try
                        {
                                // Checked rows take precedence over the selection whenever at
                                // least one row is checked.
                                DBObjectList list = Grid.Selected;
                                if (Grid.Checked.Count > 0)
                                    list = Grid.Checked;

                                // Removal works on a copy of RowSource. The copy is assigned back
                                // afterwards in a single step, which rebuilds the grid list once.
                                DBObjectList rowsource = new DBObjectList();
                                rowsource.AddRange(RowSource);

                                ObjectEventArgs e = new ObjectEventArgs(new ObjectBaseList(list));
                                OnBeforeObjectDeleted(e);
                                // A BeforeObjectDeleted handler that sets Handled skips both the
                                // confirmation and any database deletion. Only the objects it
                                // returns in e.Objects are dropped from the list.
                                if (!e.Handled)
                                {
                                    if (IxsafenMessage.ShowQuestion("Удалить выбранные элементы?") == MessageResult.Yes)
                                    {
                                        if (MultiValue != null)
                                        {
                                            MultiValue.RemoveValues(new ObjectBaseList(list));
                                        }
                                        else
                                        {
                                            foreach (DBObject o in list)
                                            {
                                                // The condition is true when either cache flag is
                                                // set or add mode is on. In that case the object is
                                                // only taken out of the list. With both caches off
                                                // and add mode off, the object is deleted from the
                                                // database and leaves the list only if CanDelete
                                                // allowed the deletion.
                                                if (!(!UseCachedObject && !UseCachedRows) || AddMode)
                                                {
                                                    rowsource.Remove(o);
                                                }
                                                else
                                                {
                                                    bool can = o.CanDelete();
                                                    if (can)
                                                    {
                                                        o.Delete();
                                                        rowsource.Remove(o);
                                                    }
                                                }
                                            }
                                        }

                                        // In multi-value mode RowSource is reloaded from the
                                        // property. Otherwise the trimmed copy becomes the new
                                        // RowSource.
                                        if (MultiValue != null)
                                        {
                                            RowSource = MultiValue.Objects;
                                        }
                                        else
                                            RowSource = rowsource;

                                        // Without object caching, the filtered list is rebuilt
                                        // again right after RowSource was reassigned. This pass
                                        // goes through NeedGridRowSource, if a handler is
                                        // attached.
                                        if (!UseCachedObject)
                                            ReCreateGridRowSource();

                                        // AfterObjectDeleted receives the whole requested list,
                                        // including objects whose deletion CanDelete refused.
                                        OnAfterObjectDeleted(
                                            new ObjectEventArgs(new ObjectBaseList(list)));

                                        Grid.OnChanged();
                                    }
                                }
                                else
                                {
                                    if (e.Objects != null)
                                    {
                                        foreach (DBObject o in e.Objects)
                                        {
                                            rowsource.Remove(o);
                                        }
                                    }

                                    RowSource = rowsource;

                                    if (!UseCachedObject)
                                        ReCreateGridRowSource();

                                    OnAfterObjectDeleted(
                                        new ObjectEventArgs(new ObjectBaseList(list)));
                                }
                        }
                        finally
                        {
                            DBMessagesService.Unlock();
                        }
                        return true;
                    }
                case "Refresh":
                    {
                        // RefreshGrid handlers run first. With a NeedGridRowSource handler
                        // attached, the rows are requested again. Otherwise the grid is only
                        // repainted from its current list.
                        OnRefreshGrid(EventArgs.Empty);

                        if (needGridRowSource == null)
                            Grid.Refresh();
                        else
                            ReCreateGridRowSource();

                        return true;
                    }
                case "OpenCard":
                    {
                        // With OpenCardForAllSelected off, only the first selected object is
                        // opened. Status enables the command only when exactly one row is selected
                        // in this mode.
                        if (!OpenCardForAllSelected)
                        {
                            DBObject ob = Grid.Selected[0];

                            DBObjectEventArgs e = new DBObjectEventArgs(ob);
                            // A GetCustomCard handler can replace the object to open, or set it to
                            // null so that no card opens.
                            OnGetCustomCard(e);

                            ob = e.Object;

                            if (ob != null)
                            {
                                // Holding Alt or Ctrl alone opens the object through API.Open
                                // instead of the card. ModifierKeys is compared for equality, so
                                // Ctrl+Shift does not trigger this.
                                if (OpenCardModal && Control.ModifierKeys != Keys.Alt && Control.ModifierKeys != Keys.Control)
                                {
                                    CardForm dialog = new CardForm();

                                    // The card uses the cache, and then opens modally, when object
                                    // caching is on, when the object is new, or when
                                    // IShowCard.ShowCachedCard is set. Example: UseCachedObject
                                    // false with ob.IsNew true gives a modal card, while all three
                                    // false give a modeless card.
                                    bool cache = UseCachedObject;

                                    if (!cache)
                                    {
                                        if (ob.IsNew)
                                            cache = true;
                                    }

                                    if (!cache)
                                    {
                                        if (((IShowCard)this).ShowCachedCard)
                                            cache = true;
                                    }

                                    dialog.UseCachedObject = cache;

                                    dialog.CurrentObject = ob; ;
                                    
                                    // Only the modal card is disposed and followed by a refresh of
                                    // this control. The modeless card stays open and is not
                                    // disposed here.
                                    if (cache)
                                    {
                                        dialog.ShowDialog();
                                        dialog.Dispose();
                                        this.Refresh();
                                    }
                                    else
                                    {
                                        dialog.Show();
                                    }
                                }
                                else
                                {
                                    API.Open(ob);
                                }
                            }
                        }
                        else
                        {
                            // For several objects, the cache decision uses only the two cache
                            // flags. Whether an object is new is not considered.
                            CardForm dialog = new CardForm();

                            bool cache = UseCachedObject;
                            if (!cache)
                            {
                                if (((IShowCard)this).ShowCachedCard)
                                    cache = true;
                            }
                            dialog.UseCachedObject = cache;

                            dialog.CurrentObjects = new ObjectBaseList(Grid.Selected);

                            if (cache)
                            {
                                dialog.ShowDialog();
                                dialog.Dispose();
                                Refresh();
                            }
                            else
                            {
                                dialog.Show();
                            }
                        }
                        return true;
                    }
                case "Recalculate":
                    {
                        // Recalculation covers the whole RowSource, not only the visible or
                        // selected rows.
                        if (IxsafenMessage.ShowQuestion("Пересчитать объекты?") == MessageResult.Yes)
                        {
                            CalculateHelper.Instance.Recalculate(RowSource);
                            Refresh();
                            Grid.Refresh();
                        }
                        return true;
                    }
                case "SelectColumns":
                    {
                        // Column setup is skipped while the grid's filter is locked.
                        if (!Grid.LockFilter)
                            Grid.FilterProperties(null);
                        return true;
                    }
                case "Find":
                    {
                        Grid.ShowSearchBox(string.Empty);
                        return true;
                    }
                case "SelectAll":
                    {
                        Grid.SelectAll();
                        return true;
                    }
                case "FilterOptions":
                    {
                        // After the user edits the filter's options, the filter is applied again
                        // with force, so the options are saved and the list is rebuilt or
                        // refreshed.
                        if(SelectedFilter != null && SelectedFilter is IGridOptionsFilter)
                        {
                            (SelectedFilter as IGridOptionsFilter).ShowOptions();
                            SetGridFilter(SelectedFilter, true);
                        }
                        return true;
                    }
                default:
                    {
                        // CreateGridRowSource inserts the Status.* commands. Toggling one flips
                        // its stored checked state, and the rebuilt list then hides or shows rows
                        // through Grid_CustomRowFilter.
                        if (sender.CommandName.Contains("Status."))
                        {
                            BaseChapter ch = Chapter;
                            if (ch is SelectionChapter)
                            {
                                ch = (ch as SelectionChapter).ChapterForSelection;
                            }

                            if (ch != null)
                            {
                                // The key joins the chapter caption and the command name, such as
                                // "Caption/Status.Name", so each chapter keeps its own status
                                // choices.
                                string statusCmdNoticed = ch.Caption + "/" + sender.CommandName;
                                // The stored value becomes the opposite of the command's current
                                // Checked, which Status read from this same map.
                                dictStatusCommandChecked.SetStatusCommandChecked(statusCmdNoticed, !sender.Checked);
                            }

                            SaveGridSettings();
                            ReCreateGridRowSource();
                            UpdateStatus();
                            return true;
                        }
                        else
                        if (sender.CommandName.Contains("ButtonFilter."))
                        {
                            List<IGridFilter> gridFilters = GetAllFilters();
                            // The filter name is the command name without its prefix:
                            // "ButtonFilter.Mine" gives "Mine". If no filter has that name, gf is
                            // null, nothing is toggled and only Refresh runs.
                            string filterName = sender.CommandName.Replace("ButtonFilter.", "");
                            IGridFilter gf = gridFilters.Find(x => x.Name == filterName);
                            if (gf is IGridButtonFilter)
                            {
                                (gf as IGridButtonFilter).Checked = !(gf as IGridButtonFilter).Checked;
                            }

                            SaveGridSettings();
                            // A filter that also implements IGridDBFilter causes the grid list to
                            // be rebuilt. Any other filter leads only to Refresh.
                            if (gf is IGridDBFilter)
                                ReCreateGridRowSource();
                            else Refresh();
                            UpdateStatus();

                            return true;
                        }

                        // Commands not handled above reach the custom grid viewer before the base
                        // class, so a viewer can take over base commands.
                        if (Grid.CustomGridViewer is ICommandManager)
                        {
                            bool result = (Grid.CustomGridViewer as ICommandManager).Execute(sender);
                            if (result)
                                return true;
                        }

                        return base.Execute(sender);
                    }
            }
        }


        /// <summary>
        /// Выполняет перестановку выделенных строк к верху
        /// </summary>
        public void MoveUp()
        {
            // Swaps ItemIndex between the first selected object and its predecessor in ItemIndex
            // order. Only one object moves one step, whatever the selection size. Example: A=10,
            // B=20, C=30 with C selected gives C=20 and B=30. Access is dynamic, so the objects
            // must expose ItemIndex at run time.
            dynamic v = Selected.First;
            if (v != null)
            {
                dynamic firstRow = null;
                // Order comes from ItemIndex, not from the grid's current sort. The list is the
                // filtered Grid.RowSource, so a neighbour hidden by filtering is skipped over.
                var list = Grid.RowSource.OrderBy(x => ((dynamic)x).ItemIndex).ToList();

                // If the object is not in the list, IndexOf returns -1, the test below fails, and
                // nothing moves.
                int index = list.IndexOf(v);
                if (index > 0)
                {
                    firstRow = list[index - 1];

                    int itemIndex = v.ItemIndex;
                    v.ItemIndex = firstRow.ItemIndex;
                    firstRow.ItemIndex = itemIndex;
                    Grid.OnChanged();
                }
            }
        }

        /// <summary>
        /// Выполняет перестановку выделенных строк к низу
        /// </summary>
        public void MoveDown()
        {
            dynamic v = Selected.First;
            if (v != null)
            {
                dynamic secondRow = null;
                var list = Grid.RowSource.OrderBy(x => ((dynamic)x).ItemIndex).ToList();

                int index = list.IndexOf(v);
                // The last object has no successor, so it stays where it is.
                if (index < list.Count - 1)
                {
                    secondRow = list[index + 1];

                    int itemIndex = v.ItemIndex;
                    v.ItemIndex = secondRow.ItemIndex;
                    secondRow.ItemIndex = itemIndex;
                    Grid.OnChanged();
                }
            }
        }

        /// <summary>
        /// Контрол в нужном состоянии для добавления новых элементов
        /// </summary>
        public bool AddMode
        {
            get { return addMode; }
            set { addMode = value; }
        }

        /// <summary>
        /// Использовать кэш для элементов (по умолчанию да)
        /// </summary>
        public bool UseCachedRows
        {
            get { return useCachedRows; }
            set { useCachedRows = value; }
        }

        /// <summary>
        /// При открытии карточки использовать кэш для элемента
        /// </summary>
        public bool UseCachedObject
        {
            // The getter reads showCachedCard, and the setter also pushes the value to the grid.
            get { return showCachedCard; }
            set
            {
                showCachedCard = value;
                Grid.UseCachedObject = value;
            }
        }
        public CompareChaptersEnum СompareChapters
        {
            get { return Grid.СompareChapters; }
            set { Grid.СompareChapters = value; }
        }

        public override bool NeedUpdateStatus()
        {
            // Status updates are skipped while the control is disposed, being disposed, or not
            // placed on a parent.
            return !IsDisposed && !Disposing && Parent != null;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        public override bool Status(Command sender)
        {
            // Most commands are visible when VisibleCommands is All or contains the command's
            // flag. Names not matched here go to the Status.* handler, then to the custom viewer,
            // and then to the base class.
            switch (sender.CommandName)
            {
                case "BaseVersions":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.BaseVersions);
                        sender.Checked = ShowBaseVersions;
                        return true;
                    }
                case "NonActualVersion":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All ||
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.NonActualVersion);
                        sender.Checked = ShowNonActualVersions;
                        return true;
                    }
                case "ActualVersion":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All ||
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.ActualVersion);
                        sender.Checked = ShowActualVersions;
                        return true;
                    }
                case "HaveParent":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All ||
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.HaveParent);
                        sender.Checked = ShowHaveParent;
                        return true;
                    }
                case "OpenCard":
                    {
                        // DebugMode makes OpenCard visible regardless of VisibleCommands.
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.OpenCard) ||
                            Options.Instance.ViewOptions.DebugMode;

                        // && binds tighter than ||, so the command is enabled for exactly one
                        // selected row, or for any non-empty selection when OpenCardForAllSelected
                        // is on.
                        sender.Enabled = Grid.Selected.Count == 1 || OpenCardForAllSelected && Grid.Selected.Count > 0;
                        return true;
                    }
                case "SelectAll":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.SelectAll);
                        sender.Enabled = true;
                        // Ctrl+A works only while focus is inside this control, so it does not
                        // take over select-all from other controls on the form.
                        sender.HotKeyEnabled = this.ContainsFocus && this.ActiveControl != null;
                        return true;
                    }
                case "Refresh":
                    {
                        sender.Visible = true;
                        sender.Enabled = true;
                        return true;
                    }
                case "Find":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.Find);
                        sender.Enabled = true;
                        return true;
                    }
                case "Filter":
                    {
                        // The combo editor is created on the first Status pass and reused after
                        // that. Its items are refilled on every pass from GetAllFilters.
                        sender.Visible = CanFilterRows;
                        sender.Enabled = true;

                        BarEditItem gridFilterItem = sender.GetToolBarButton() as BarEditItem;

                        RepositoryItemComboBox combo = gridFilterItem.Edit as RepositoryItemComboBox;

                        if (gridFilterItem.Edit == null)
                        {
                            gridFilterItem.Width = 200;
                            combo = new RepositoryItemComboBox();
                            combo.TextEditStyle = TextEditStyles.HideTextEditor;
                            combo.DropDownRows = 20;
                            gridFilterItem.Edit = combo;

                            // The empty SelectedIndexChanged handler does nothing. Choosing an
                            // entry takes effect through EditValueChanged.
                            combo.SelectedIndexChanged += combo_SelectedIndexChanged;
                            gridFilterItem.EditValueChanged += editbutton_EditValueChanged;
                        }

                        if (Chapter != null && Chapter.IChapter != null)
                        {
                            combo.BeginUpdate();
                            combo.Items.Clear();

                            List<IGridFilter> filters = GetAllFilters();
                            foreach (IGridFilter gf in filters)
                            {
                                // Button filters are separate toggle commands, so only their
                                // checked marks are synced here. All other filters fill the combo.
                                if (gf is IGridButtonFilter)
                                {
                                    Command cm = FindCommand("ButtonFilter." + gf.Name);
                                    if (cm != null)
                                    {
                                        cm.Checked = (gf as IGridButtonFilter).Checked;
                                    }
                                }
                                else
                                {
                                    combo.Items.Add(gf);
                                }
                            }

                            IGridFilter selectedFilter = gridFilterItem.EditValue as IGridFilter;

                            // The combo follows SelectedFilter when their names differ. If nothing
                            // is shown yet, the first filter is displayed when the filter list is
                            // not empty.
                            if (SelectedFilter != null && selectedFilter?.Name != SelectedFilter.Name)
                                gridFilterItem.EditValue = SelectedFilter;
                            else
                            if (gridFilterItem.EditValue == null && filters.Count > 0)
                                gridFilterItem.EditValue = filters[0];

                            combo.EndUpdate();
                        }
                        return true;
                    }
                case "MoveUp":
                    {
                        // Reordering is offered only when the chapter element defines an ItemIndex
                        // property, which MoveUp and MoveDown read and write.
                        sender.Visible = Chapter != null && Chapter.IChapter is ChapterElement &&
                            (Chapter.IChapter as ChapterElement).Properties["ItemIndex"] != null;
                        sender.Enabled = true;
                        return true;
                    }
                case "MoveDown":
                    {
                        sender.Visible = Chapter != null && Chapter.IChapter is ChapterElement &&
                            (Chapter.IChapter as ChapterElement).Properties["ItemIndex"] != null;
                        sender.Enabled = true;
                        return true;
                    }
                case "FilterOptions":
                    {
                        sender.Visible = CanFilterRows;
                        // Options can be edited only for a selected filter that implements
                        // IGridOptionsFilter.
                        sender.Enabled = SelectedFilter != null && SelectedFilter is IGridOptionsFilter;
                        return true;
                    }
                case "CreateReport":
                    {
                        DBObjectList list = Grid.Selected;
                        ChapterElement ch = Chapter as ChapterElement;

                        // When Chapter is not a chapter element, one is taken from the selection,
                        // but only if every selected object is a Row of the same chapter element.
                        // A mixed selection, or one containing a non-Row, gives null and hides the
                        // command.
                        if (ch == null && list.Count > 0)
                        {
                            if (list[0] is Row)
                                ch = (list[0] as Row).ChapterElement;

                            foreach (DBObject obj in list)
                            {
                                if (obj is Row)
                                {
                                    if (ch != (obj as Row).ChapterElement)
                                    {
                                        ch = null;
                                        break;
                                    }
                                }
                                else
                                {
                                    ch = null;
                                    break;
                                }
                            }
                        }

                        sender.Visible = ch != null && ch.AllReportNames != null &&
                            ch.AllReportNames.Length != 0;
                        sender.Enabled = list.Count > 0;

                        BarSubItem item = sender.GetToolBarButton() as BarSubItem;

                        // The submenu is rebuilt only while the control is visible on a form. The
                        // old click handlers are detached before the links are cleared, so
                        // repeated rebuilds do not pile up subscriptions.
                        if (ch != null && Visible && this.GetOwnerForm() != null)
                        {
                            item.BeginUpdate();

                            foreach (BarItemLink l in item.ItemLinks)
                            {
                                if (l.Item != null)
                                    l.Item.ItemClick -= new ItemClickEventHandler(reportitem_ItemClick);
                            }

                            item.ItemLinks.Clear();

                            // The caption is moved into the hint and then cleared, so the button
                            // shows only its glyph. Later passes find the caption empty and keep
                            // the first hint.
                            item.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                            if (item.Caption != string.Empty)
                                item.Hint = item.Caption;

                            item.Caption = "";

                            if (sender.Visible)
                            {
                                string[] allReportNames = ch.AllReportNames;

                                for (int i = 0; i < allReportNames.Length; i++)
                                {
                                    string reportName = allReportNames[i];

                                    // Names for which ReportNameStruct.Create returns no caption
                                    // are left out. Tag keeps the struct for reportitem_ItemClick.
                                    ReportNameStruct reprst = ReportNameStruct.Create(reportName);
                                    if (reprst.Caption != null)
                                    {
                                        BarButtonItem bi =
                                            new BarButtonItem(ck, reprst.Caption);
                                        bi.Tag = reprst;
                                        bi.Glyph = Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;

                                        bi.ItemClick += reportitem_ItemClick;

                                        item.AddItem(bi);
                                    }
                                }
                            }

                            item.EndUpdate();
                        }
                        return true;
                    }
                case "CustomAction":
                    {
                        DBObjectList list = Grid.Selected;

                        ChapterElement ch;
                        if (Chapter != null)
                            ch = Chapter.IChapter as ChapterElement;
                        else
                            ch = null;

                        if (ch == null && list.Count > 0)
                        {
                            if (list[0] is Row)
                                ch = (list[0] as Row).ChapterElement;

                            foreach (DBObject obj in list)
                            {
                                if (obj is Row)
                                {
                                    if (ch != (obj as Row).ChapterElement)
                                    {
                                        ch = null;
                                        break;
                                    }
                                }
                                else
                                {
                                    ch = null;
                                    break;
                                }
                            }
                        }

                        if (Visible && this.GetOwnerForm() != null)
                        {
                            // Unlike reports and documents, this command's visibility and enabled
                            // state are set only inside this block. While the control is hidden or
                            // off a form, the previous values stay.
                            List<ICustomAction> actions = CustomActionsManager.GetActions(ch);

                            sender.Visible = ch != null && actions.Count > 0;
                            sender.Enabled = list.Count > 0;

                            BarSubItem item = sender.GetToolBarButton() as BarSubItem;

                            item.BeginUpdate();

                            foreach (BarItemLink l in item.ItemLinks)
                            {
                                if (l.Item != null)
                                    l.Item.ItemClick -= new ItemClickEventHandler(customActionitem_ItemClick);
                            }

                            item.ItemLinks.Clear();

                            item.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                            if (item.Caption != string.Empty)
                                item.Hint = item.Caption;

                            item.Caption = "";

                            if (sender.Visible)
                            {
                                foreach (ICustomAction reportName in actions)
                                {
                                    // An action is listed only if it can run on the whole current
                                    // selection. Tag keeps the action for
                                    // customActionitem_ItemClick.
                                    if (reportName.CanExecute(new ObjectBaseList(list)))
                                    {
                                        BarButtonItem bi =
                                            new BarButtonItem();
                                        bi.Caption = reportName.Caption;
                                        bi.Tag = reportName;
                                        bi.Glyph = ImageLoader.LoadImage("actions16.png");

                                        bi.ItemClick += customActionitem_ItemClick;

                                        item.AddItem(bi);
                                    }
                                }
                            }

                            item.EndUpdate();
                        }
                        return true;
                    }
                case "CreateDocument":
                    {
                        DBObjectList list = Grid.Selected;
                        ChapterElement ch = Chapter as ChapterElement;

                        if (ch == null && list.Count > 0)
                        {
                            if (list[0] is Row)
                                ch = (list[0] as Row).ChapterElement;

                            foreach (DBObject obj in list)
                            {
                                if (obj is Row)
                                {
                                    if (ch != (obj as Row).ChapterElement)
                                    {
                                        ch = null;
                                        break;
                                    }
                                }
                                else
                                {
                                    ch = null;
                                    break;
                                }
                            }
                        }

                        sender.Visible = ch != null && ch.DocumentNames != null &&
                            ch.DocumentNames.Length != 0;
                        sender.Enabled = list.Count > 0;

                        if (Visible && this.GetOwnerForm() != null)
                        {
                            
                            BarSubItem item = sender.GetToolBarButton() as BarSubItem;

                            item.BeginUpdate();

                            foreach (BarItemLink l in item.ItemLinks)
                            {
                                if (l.Item != null)
                                    l.Item.ItemClick -= new ItemClickEventHandler(documentitem_ItemClick);
                            }

                            item.ItemLinks.Clear();

                            item.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                            if (item.Caption != string.Empty)
                                item.Hint = item.Caption;

                            item.Caption = "";

                            if (sender.Visible)
                            {
                                string[] reportNames = ch.DocumentNames;

                                for (int i = 0; i < reportNames.Length; i++)
                                {
                                    string reportName = reportNames[i];

                                    // Each document name is resolved to a chapter element in the
                                    // active part. Names that do not resolve are left out of the
                                    // menu.
                                    ChapterElement trch = Part.ActivePart.FindChapter(reportName) as ChapterElement;
                                    if (trch != null)
                                    {
                                        BarButtonItem bi =
                                            new BarButtonItem(ck, trch.Caption);
                                        bi.Tag = trch;
                                        bi.Glyph = Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;

                                        bi.ItemClick += documentitem_ItemClick;

                                        item.AddItem(bi);
                                    }
                                }
                            }

                            item.EndUpdate();
                        }
                        return true;
                    }
                case "Add":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.Add);

                        // As in Execute, a selection chapter stands for its source chapter. A
                        // simple selection has no chapter to create into.
                        BaseChapter ch = Chapter;
                        if (ch is SelectionChapter)
                        {
                            if (ch.ChapterType != ChapterType.SimpleSelection)
                                ch = (ch as SelectionChapter).ChapterForSelection;
                            else
                                ch = null;
                        }

                        // The first selected object's chapter overrides the grid's chapter, so
                        // selecting a row of a creatable chapter enables Add even inside a simple
                        // selection.
                        if (Selected.Count > 0)
                            ch = (Selected[0] as ObjectBase).Chapter;

                        bool visible = (ch is IChapter || ch is ISubChapter) && ch.GetDataType() != null &&
                            ch.ChapterType != ChapterType.SimpleSelection;

                        // Add stays enabled whenever a BeforeCreateObject handler is attached,
                        // because such a handler can supply the objects itself.
                        sender.Enabled = visible || BeforeCreateObject != null;
                        return true;
                    }
                case "Remove":
                    {
                        sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                            FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.Remove);

                        bool enabled = false;
                        foreach (ObjectBase ob in Grid.Selected)
                        {
                            // By De Morgan, an object qualifies when it can be deleted, when
                            // either cache flag or add mode is on (it is then only removed from
                            // the list), or when a multi-value property is bound. An empty
                            // selection leaves Remove disabled.
                            if (!(!ob.CanDelete() && !UseCachedObject && !UseCachedRows && !AddMode) || MultiValue != null)
                            {
                                enabled = true;
                                break;
                            }
                        }

                        sender.Enabled = enabled;
                        return true;
                    }
            }

            if (sender.CommandName.Contains("Status."))
            {
                // Visibility of Status.* commands uses the BaseVersions flag. The checked mark is
                // read from the map with the same key that Execute writes.
                sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.All || 
                    FlagsEditor.FlagExist(VisibleCommands, VisibleDataControlCommandEnum.BaseVersions);

                BaseChapter ch = Chapter;
                if (ch is SelectionChapter)
                {
                    ch = (ch as SelectionChapter).ChapterForSelection;
                }

                if (ch != null)
                {
                    string statusCmdNoticed = ch.Caption + "/" + sender.CommandName;
                    sender.Checked = dictStatusCommandChecked.GetStatusCommandChecked(statusCmdNoticed);
                }

                return true;
            }

            // внедренные элементы GridView 
            // прочий код не получит команды
            if (RowSource != null && Grid.CustomGridViewer is ICommandManager)
            {
                // The custom viewer is consulted only while a row source exists.
                bool result = (Grid.CustomGridViewer as ICommandManager).Status(sender);
                if (result)
                    return true;
            }

            return base.Status(sender);
        }

        /// <summary>
        /// Дополнительные фильтры, которые показываются пользователю
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IGridFilter> GridFilters
        {
            get
            {
                return filters;
            }
            set
            {
                filters = value;
            }
        }

        /// <summary>
        /// Builds a new list on each call: first the filters registered for the chapter's type,
        /// then the control's own GridFilters. Lookups by name use Find, so when two filters share
        /// a name, the earlier one wins.
        /// </summary>
        public List<IGridFilter> GetAllFilters()
        {
            List<IGridFilter> actionList = new List<IGridFilter>();

            if (Chapter != null && Chapter.IChapter != null)
            {
                List<IGridFilter> filters = GridFilterManager.Instance.GetFilters(Chapter.IChapter.Type);
                foreach (IGridFilter cfm in filters)
                {
                    actionList.Add(cfm);
                }
            }

            foreach (IGridFilter cm in GridFilters)
            {
                actionList.Add(cm);
            }

            return actionList;
        }

        /// <summary>
        /// Applies the picked filter with force, then refreshes command state if the control sits
        /// on a form.
        /// </summary>
        void editbutton_EditValueChanged(object sender, EventArgs e)
        {
            IGridFilter selfilter = (sender as BarEditItem).EditValue as IGridFilter;
            SetGridFilter(selfilter, true);

            if (Visible && this.GetOwnerForm() != null)
                UpdateStatus();
        }

        /// <summary>
        /// Records the new filter and saves the settings. The grid list changes only if a filter
        /// was already selected, so the first assignment only stores the choice. The list is
        /// rebuilt when the control builds its own list or when the old or new filter is a database
        /// filter. Otherwise Refresh reapplies it through Grid_CustomRowFilter.
        /// </summary>
        public void SetGridFilter(IGridFilter newFilter, bool force)
        {
            // The test goes through SelectedFilter, which returns null while CanFilterRows is
            // false, so with filtering disabled every call counts as the first one.
            bool needInitialFilter = SelectedFilter == null;

            if (SelectedFilter != newFilter || force)
            {
                IGridFilter oldFilter = SelectedFilter;
                selFilter = newFilter;

                // Settings are saved before the rebuild, so the stored settings already name the
                // new filter.
                SaveGridSettings();

                if (!needInitialFilter)
                {
                    bool recreate = NeedCreateGridRowSource;

                    if (SelectedFilter is IGridDBFilter)
                        recreate = true;

                    if (oldFilter is IGridDBFilter)
                        recreate = true;

                    if (recreate)
                        ReCreateGridRowSource();
                    else
                        Refresh();
                }
            }
        }

        /// <summary>
        /// Кнопочки на палетке
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IGridButtonFilter> ButtonFilters
        {
            get
            {
                return buttonFilters;
            }
            set
            {
                buttonFilters = value;
            }
        }

        /// <summary>
        /// Возвращает выбранный фильтр.
        /// </summary>
        public IGridFilter SelectedFilter
        {
            get
            {
                // With filtering disabled no filter is reported, so CreateGridRowSource and
                // Grid_CustomRowFilter ignore selFilter even when it is set.
                if (!CanFilterRows)
                    return null;

                return selFilter;
            }
        }

        void combo_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Выполняет обработку нажатия на пункт меню "Документ"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void documentitem_ItemClick(object sender, ItemClickEventArgs e)
        {

            // Documents are created only when Chapter itself is a chapter element. Unlike reports,
            // there is no fallback to the selection's chapter.
            ChapterElement ch = Chapter as ChapterElement;
            if (ch != null)
            {
                ObjectBaseList objs = new ObjectBaseList(Grid.Selected);

                ch.CreateDocument(e.Item.Tag as ChapterElement, objs);
            }
        }

        private void customActionitem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ObjectBaseList objs = new ObjectBaseList(Grid.Selected);

            // Runs the action stored in the clicked item's Tag on the selection as it is at click
            // time.
            CustomActionsManager.Execute(e.Item.Tag as ICustomAction, objs);
        }

        /// <summary>
        /// Выполняет обработку нажатия на пункт меню "Отчет"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportitem_ItemClick(object sender, ItemClickEventArgs e)
        {

            ChapterElement ch = Chapter as ChapterElement;
            // Falls back to the first selected row's chapter element. The same-element check that
            // Status performs is not repeated here.
            if (ch == null && Grid.Selected.Count > 0)
            {
                if (Grid.Selected[0] is Row)
                    ch = (Grid.Selected[0] as Row).ChapterElement;
            }

            if (ch != null)
            {
                ObjectBaseList objs = new ObjectBaseList(Grid.Selected);

                ch.CreateReport(e.Item.Tag as ReportNameStruct, objs);
            }
        }

        /// <summary>
        /// Показывать только базовые версии
        /// </summary>
        public bool ShowBaseVersions
        {
            get { return showBaseVersions; }
            set 
            { 
                showBaseVersions = value;
                // Turning base versions on clears actual versions. Turning it off leaves actual
                // versions unchanged.
                if (value)
                    showActualVersions = !value;
                UpdateStatus();
            }
        }


        /// <summary>
        /// Показывать не актуальные версии
        /// </summary>
        public bool ShowNonActualVersions
        {
            get { return showNonActualVersions; }
            set { showNonActualVersions = value; }
        }


        /// <summary>
        /// Показывать только актуальные версии
        /// </summary>
        public bool ShowActualVersions
        {
            get { return showActualVersions; }
            set 
            { 
                showActualVersions = value;
                // Turning actual versions on clears base versions. Turning it off leaves base
                // versions unchanged.
                if (value)
                    showBaseVersions = !value;

                UpdateStatus();
            }
        }

        [Browsable(true)]
        [DisplayName("Показывать чекбоксы")]
        public bool ShowCheckBoxes
        {
            get { return Grid.CreateCheckColumn; }
            set { Grid.CreateCheckColumn = value; }
        }

        /// <summary>
        /// Позволяет запретить редактирование объектов в таблице.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Разрешить редактирование")]
        public bool EnableEditing
        {
            get { return Grid.EnableEditing; }
            set { Grid.EnableEditing = value; }
        }

        /// <summary>
        /// Показывать строку инструментов.
        /// </summary>
        public bool ShowToolbar
        {
            get { return showToolbar; }
            set 
            { 
                showToolbar = value;
                // The toolbar's visibility follows this setting right away.
                bar.Visible = showToolbar;
            }
        }

        /// <summary>
        /// Показывать объекты имеющие родителя
        /// </summary>
        public bool ShowHaveParent
        {
            get { return showHaveParent; }
            set
            {
                showHaveParent = value;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Событие проверки возможности выбора объекта.
        /// </summary>
        public event CreateFormulaEventHandler CanSelectPropertyValue
        {
            add
            {
                Grid.CanSelectPropertyValue += value;

            }
            remove
            {
                Grid.CanSelectPropertyValue -= value;
            }
        }

        /// <summary>
        /// Событие при выборе объекта.
        /// </summary>
        public event CreateFormulaEventHandler SelectPropertyValue
        {
            add
            {
                Grid.SelectPropertyValue += value;
            }
            remove
            {
                Grid.SelectPropertyValue -= value;
            }
        }

        /// <summary>
        /// Разрешить выделение нескольких элементов в таблице.
        /// </summary>
        public bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }

        /// <summary>
        /// Обозначает порядок сортировки выбранных объектов.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IComparer<DBObject> Comparer
        {
            get { return Grid.Comparer; }
            set { Grid.Comparer = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<ColumnInfo> UserColumns
        {
            get { return Grid.UserColumns; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GridColumnCollection Columns
        {
            get { return Grid.Columns; }
        }

        public BaseChapter Chapter
        {
            // Without an explicit chapter, the first source object's chapter is used, so the
            // result can change with RowSource and is null for an empty list.
            get 
            {
                if (chapter != null)
                    return chapter;
                else
                if (RowSource != null && RowSource.Count > 0 && RowSource[0] is ObjectBase)
                {
                    return (RowSource[0] as ObjectBase).Chapter;
                }

                return null;
            }
            set
            {
                // Assigning the same chapter again does nothing. A new chapter loads its stored
                // settings, which can replace the version mode, the checked states and the
                // selected filter.
                if (chapter != value)
                {
                    chapter = value;
                    Grid.Chapter = chapter;

                    LoadGridSetting();
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Reads "&lt;ChapterType&gt;_GridOptions" from the current user. If that property is
        /// missing, defaults are used, and the filter comes from "&lt;ChapterType&gt;_GridFilter"
        /// in the form "name;options". The method then restores the version mode, the status checks
        /// and the button checks, and, with row caching off, the selected filter.
        /// </summary>
        private void LoadGridSetting()
        {
            if (chapter != null)
            {
                string optionsName = ((IChapterType)chapter).ChapterType + "_GridOptions";

                string val = User.CurrentUser.GetProperty(optionsName);

                if (val != null)
                    chapterViewOptions = ChapterViewOptions.GetObject(val);
                else
                {
                    chapterViewOptions = new ChapterViewOptions();

                    string filterName = ((IChapterType)chapter).ChapterType + "_GridFilter";

                    string filterValue = User.CurrentUser.GetProperty(filterName);
                    if (filterValue != null)
                    {
                        // Only the first two parts are used. "F;a" gives name F and options a. "F"
                        // alone gives options "".
                        string[] parts = filterValue.Split(';');
                        string realFilterName = parts[0];
                        string filterOptions = "";
                        if (parts.Length > 1)
                            filterOptions = parts[1];

                        chapterViewOptions.FilterName = realFilterName;
                        chapterViewOptions.FilterOptions = filterOptions;
                    }
                }

                // A VersionsSelector that matches none of the three values leaves the flags
                // unchanged. The fields are set directly, which bypasses the setters and their
                // UpdateStatus calls.
                if (chapterViewOptions.VersionsSelector == VersionsSelectorEnum.NonActualVersion.ToString())
                {
                    showBaseVersions = false;
                    showActualVersions = false;
                }

                if (chapterViewOptions.VersionsSelector == VersionsSelectorEnum.BaseVersion.ToString())
                {
                    showBaseVersions = true;
                    showActualVersions = false;
                }

                if (chapterViewOptions.VersionsSelector == VersionsSelectorEnum.ActualVersion.ToString())
                {
                    showBaseVersions = false;
                    showActualVersions = true;
                }

                dictStatusCommandChecked.FromString(chapterViewOptions.UncheckedStatusList);

                List<IGridFilter> filters = GetAllFilters();

                List<IGridButtonFilter> buttonFilters = new List<IGridButtonFilter>();
                foreach (IGridFilter f in filters)
                {
                    if (f is IGridButtonFilter)
                    {
                        IGridButtonFilter gbf = f as IGridButtonFilter;
                        buttonFilters.Add(gbf);
                    }
                }

                // ButtonFilters is replaced by the button filters found now, so any list assigned
                // earlier is discarded.
                ButtonFilters = buttonFilters;

                // CheckedFilterList has the form "Name1=True;Name2=False". A filter is matched by
                // the exact name before '='. The part after '=' goes to bool.Parse, so it must be "True" or
                // "False". Filters with no entry fall back to DefaultChecked.
                List<string> checkedList = chapterViewOptions.CheckedFilterList.Split(';').ToList();
                foreach(IGridButtonFilter item in ButtonFilters)
                {
                    string s = checkedList.Find(x => x.Split('=')[0] == item.Name);
                    if(s != null)
                    {
                        string[] ss = s.Split('=');
                        bool ischecked = bool.Parse(ss[1]);
                        item.Checked = ischecked;
                    }
                    else
                    {
                        item.Checked = item.DefaultChecked;
                    }
                }

                IGridFilter gf = filters.Find(x => x.Name == chapterViewOptions.FilterName);
                // The stored filter is restored only with row caching off, which is also the only
                // case in which SaveGridSettings stores it.
                if (gf != null && !UseCachedRows)
                {
                    selFilter = gf;
                    if(SelectedFilter is IGridOptionsFilter)
                    {
                        (SelectedFilter as IGridOptionsFilter).OptionsString = chapterViewOptions.FilterOptions;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the whole view state as one string to "&lt;ChapterType&gt;_GridOptions", and only
        /// when a chapter is set and row caching is off. With the default UseCachedRows of true,
        /// nothing is stored.
        /// </summary>
        private void SaveGridSettings()
        {
            if (chapter != null)
            {
                if (!UseCachedRows)
                {
                    if (SelectedFilter != null)
                        chapterViewOptions.FilterName = SelectedFilter.Name;
                    else
                        chapterViewOptions.FilterName = "";

                    if (SelectedFilter is IGridOptionsFilter)
                        chapterViewOptions.FilterOptions = (SelectedFilter as IGridOptionsFilter).OptionsString;
                    else
                        chapterViewOptions.FilterOptions = "";


                    List<IGridFilter> buttonfilters = GetAllFilters();
                    List<string> list = new List<string>();
                    // Button states are saved as "Name=True;Name2=False", the form that
                    // LoadGridSetting parses back.
                    foreach (IGridFilter gf in buttonfilters)
                    {
                        if (gf is IGridButtonFilter)
                            list.Add(gf.Name + "=" + (gf as IGridButtonFilter).Checked.ToString());
                    }
                    chapterViewOptions.CheckedFilterList = string.Join(";", list);

                    // NonActualVersion is the default. ActualVersion is checked last, so it wins
                    // if both flags are true.
                    chapterViewOptions.VersionsSelector = VersionsSelectorEnum.NonActualVersion.ToString();

                    if (ShowBaseVersions)
                    {
                        chapterViewOptions.VersionsSelector = VersionsSelectorEnum.BaseVersion.ToString();
                    }

                    if (ShowActualVersions)
                    {
                        chapterViewOptions.VersionsSelector = VersionsSelectorEnum.ActualVersion.ToString();
                    }

                    chapterViewOptions.UncheckedStatusList = dictStatusCommandChecked.ToString();

                    string root = ((IChapterType)chapter).ChapterType + "_GridOptions";
                    string val = chapterViewOptions.GetString();

                    User.CurrentUser.SetProperty(root, val);

                }
            }
        }

        /// <summary>
        /// Полностью обновляет строки и ячейки.
        /// </summary>
        public bool PlainGrid
        {
            get { return Grid.PlainGrid; }
            set { Grid.PlainGrid = value; }
        }

        public override void Refresh()
        {
            // Repaints the grid, refreshes command state and then runs the base refresh. The row
            // list is not rebuilt.
            Grid.Refresh();
            UpdateStatus();
            base.Refresh();
        }

        /// <summary>
        /// Обновляет таблицу внутри контрола
        /// </summary>
        public void RefreshControl()
        {
            // Unlike Refresh, this calls Grid.ResetTags before repainting and skips the base-class
            // refresh.
            Grid.ResetTags();
            Grid.Refresh();
            UpdateStatus();
        }

        /// <summary>
        /// Список строк <see cref="Row"/>, который отображает таблица.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList GridRowSource
        {
            get { return Grid.RowSource; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public MultiValueObjectBase MultiValue
        {
            get { return multiValue; }
            set 
            { 
                multiValue = value;
                // The value must be non-null, since its Objects are read right away. Null entries
                // are dropped before display.
                RowSource = multiValue.Objects.NotNullObjects();
            }
        }

        /// <summary>
        /// Список объектов, который отображает таблица.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList RowSource
        {
            get
            {
                return rowsource;
            }
            set
            {
                AssignRowSource(value);
            }
        }

        /// <summary>
        /// Moves the StructureChanged subscription from the old list to the new one, so only the
        /// current list triggers rebuilds. Unlike ReCreateGridRowSource, this path builds the grid
        /// list directly without raising NeedGridRowSource.
        /// </summary>
        public void AssignRowSource(DBObjectList value)
        {
            if (rowsource != null)
            {
                rowsource.StructureChanged -= new EventHandler(RowSource_StructureChanged);
            }
            rowsource = value;

            Grid.RowSource = CreateGridRowSource(rowsource);

            if (rowsource != null)
            {
                rowsource.StructureChanged += new EventHandler(RowSource_StructureChanged);
            }
            UpdateStatus();
        }

        public void ReCreateGridRowSource()
        {
            // With a NeedGridRowSource handler attached, the handler is raised and must supply the
            // rows. No local list is built in that case.
            if (!OnNeedGridRowSource(EventArgs.Empty))
                Grid.RowSource = CreateGridRowSource(RowSource);
        }

        /// <summary>
        /// Можно ли менять список фильтров. Например для Codifier'а нельзя 
        /// </summary>
        public bool CanFilterRows
        {
            get { return filterRows; }
            set { filterRows = value; }
        }

        public bool NeedCreateGridRowSource
        {
            get { return needCreateGridRowSource; }
            set { needCreateGridRowSource = value; }
        }

        protected virtual bool OnNeedGridRowSource(EventArgs e)
        {
            // Returns true exactly when at least one handler was attached and raised.
            if (needGridRowSource != null)
            {
                needGridRowSource(this, e);
                return true;
            }
            return false;
        }

        public event EventHandler NeedGridRowSource
        {
            add
            {
                needGridRowSource += value;
            }
            remove
            {
                needGridRowSource -= value;
            }
        }

        /// <summary>
        /// Registers the status and button-filter commands and sets up the chapter's custom viewer.
        /// If NeedCreateGridRowSource is true, it copies the objects that pass the base-version,
        /// parent, selected-filter and button-filter checks, and can keep only the newest version
        /// per product. Otherwise it returns the source list itself. It then writes the total to
        /// the status strip and resets the selected and checked counts.
        /// </summary>
        private DBObjectList CreateGridRowSource(DBObjectList source)
        {
            DBObjectList list = source;
            if (source != null)
            {
                // Status commands come from the first row only: the statuses that
                // GetAvailableNewStatus returns for its current status, plus Status.NULL for rows
                // without a status.
                DBObject first = source.First as Row;
                if (first != null && (first as Row).ChapterElement != null && 
                    (first as Row).ChapterElement.StatusSchema != null)
                {

                    LinkList ll = (first as Row).ChapterElement.StatusSchema.GetAvailableNewStatus((first as Row)["Status"] as StatusRow);
                    InsertCommand("Status.NULL", "Статус отсутствует", 
                        ExtensionsHelper.GetImage(Part.ActivePart.FindChapter(global::Service.GuidHelper.Status) as StatusChapter),
                        "Add", true, false, true, null);

                    foreach (Link l in ll)
                    {
                        // Virtual targets, and targets that are not StatusRow, get no command.
                        if (l.ChildRow != null && !l.ChildRow.IsVirtual)
                        {
                            StatusRow sr = l.ChildRow as StatusRow;
                            if (sr != null)
                            {
                                InsertCommand("Status." + sr.Name, sr.Caption, sr.StatusImage as Image,
                                    "Add", true, false, false, null);
                            }
                        }
                    }
                }

                List<IGridFilter> filters = GetAllFilters();

                // init all buttons filters
                List<IGridButtonFilter> buttonFilters = new List<IGridButtonFilter>();
                foreach (IGridFilter f in filters)
                {
                    if (f is IGridButtonFilter)
                    {
                        IGridButtonFilter gbf = f as IGridButtonFilter;
                        buttonFilters.Add(gbf);

                        InsertCommand("ButtonFilter." + gbf.Name, gbf.Caption, gbf.ButtonImage,
                        "Filter", true, false, false, null);
                    }
                }

                // Пользовательский вьювер для всего элемента объекта (например при выборе класса камня)
                if (Chapter != null)
                {
                    ChapterElement ch = Chapter.IChapter as ChapterElement;
                    if (ch != null)
                    {
                        // The chapter's form script becomes the custom viewer only if it
                        // implements ICustomGridViewer. Otherwise the viewer is set to null.
                        Grid.CustomGridViewer = ch.ChapterFormScript as ICustomGridViewer;
                    }
                }

                // Пользовательский вьювер для строк (кодификатор внутри ГМ)
                if (Grid.CustomGridViewer != null) 
                    Grid.CustomGridViewer.Init(this);

                // Create source for grid
                if(NeedCreateGridRowSource)
                {
                    list = new DBObjectList();
                    foreach (DBObject o in source)
                    {
                        bool canShow = true;
                        // Items that are not ObjectBase skip the version and parent checks. The
                        // filters below then receive a null ob.
                        ObjectBase ob = o as ObjectBase;
                        if (ob != null)
                        {
                            if (ShowBaseVersions)
                            {
                                if (ob.Version != VersionType.Base)
                                    canShow = false;
                            }
                            if (!ShowHaveParent)
                            {
                                // With ShowHaveParent off, objects with a nonzero ParentObjId are
                                // hidden, so by default only top-level objects appear.
                                if (ob.ParentObjId != 0)
                                    canShow = false;
                            }
                        }

                        if (canShow)
                        {
                            if (SelectedFilter != null)
                            {
                                // The selected filter's answer replaces canShow. Every button
                                // filter must then also agree for the object to be kept.
                                canShow = SelectedFilter.CanShowObject(ob);
                            }

                            foreach (IGridButtonFilter bf in buttonFilters)
                            {
                                canShow &= bf.CanShowObject(ob);
                            }

                            if (canShow)
                                list.Add(o);
                        }
                    }

                    // Keeps one object per ProductId, the one with the greatest CreationTime. On
                    // equal times, the first one seen stays. Example: creation times 5 and 7 for
                    // one product keep only the 7 version. Items that are not ObjectBase are
                    // dropped here, and the result follows dictionary order.
                    if (ShowActualVersions)
                    {
                        Dictionary<Guid, ObjectBase> temp = new Dictionary<Guid, ObjectBase>();
                        foreach (DBObject o in list)
                        {
                            ObjectBase ob = o as ObjectBase;
                            if (ob != null)
                            {
                                if (!temp.ContainsKey(ob.ProductId))
                                {
                                    temp[ob.ProductId] = ob;
                                }
                                else
                                {
                                    ObjectBase old = temp[ob.ProductId];
                                    if (old.CreationTime < ob.CreationTime)
                                        temp[ob.ProductId] = ob;
                                }
                            }
                        }

                        list.Clear();
                        foreach (KeyValuePair<Guid, ObjectBase> kvp in temp)
                        {
                            list.Add(kvp.Value);
                        }
                    }
                }
            }

            // A null source gives a total of 0.
            int count = 0;
            if (list != null)
                count = list.Count;
            (statusStrip.ItemLinks[0].Item as IxsafenToolStripItem).Caption = "Всего: " + count.ToString() + "   ";
            (statusStrip.ItemLinks[1].Item as IxsafenToolStripItem).Caption = "Выбрано: 0";
            (statusStrip.ItemLinks[2].Item as IxsafenToolStripItem).Caption = "Отмечено: 0";

            return list;
        }

        /// <summary>
        /// Rebuilds the filtered list when the source list's structure changes and the control
        /// builds its own list. Otherwise the grid is only repainted. NeedGridRowSource is not
        /// raised on this path.
        /// </summary>
        void RowSource_StructureChanged(object sender, EventArgs e)
        {
            if (NeedCreateGridRowSource)
            {
                Grid.RowSource = CreateGridRowSource(rowsource);
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Выделенные строки в таблице.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<int> SelectedRows
        {
            get { return Grid.SelectedRows; }
        }


        /// <summary>
        /// Выделенные объекты в списке.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Selected
        {
            get { return Grid.Selected; }
            set { Grid.Selected = value; }
        }

        /// <summary>
        /// Список отмеченных объектов.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Checked
        {
            get { return Grid.Checked; }
            set { Grid.Checked = value; }
        }

        /// <summary>
        /// Список отмеченных объектов, если они есть. В противном случае возвращает список выделенных объетов.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList SelectedChecked
        {
            get { return Grid.SelectedChecked; }
        }

        /// <summary>
        /// Событие при изменении выделенных объектов.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { Grid.SelectionChanged += value; }
            remove { Grid.SelectionChanged -= value; }
        }

        /// <summary>
        /// Событие при изменениии значения в таблице.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged
        {
            add { Grid.ValueChanged += value; }
            remove { Grid.ValueChanged -= value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void Grid_SelectionChanged(object sender, EventArgs e)
        {
            // Selection changes update the counts and the command state, which enables or disables
            // selection-dependent commands.
            UpdateStatusStrip();
            UpdateStatus();
        }

        /// <summary>
        /// Rewrites items 1 and 2 with the selected, visible, group and checked counts. Item 0
        /// keeps the total that CreateGridRowSource wrote.
        /// </summary>
        private void UpdateStatusStrip()
        {
            (statusStrip.ItemLinks[1].Item as IxsafenToolStripItem).Caption = "Выбрано: " + Grid.Selected.Count.ToString() +
                " , Видимые " + Grid.VisibleObjectsCount.ToString() + " , Группы " + Grid.ColumnView.DataController.GroupRowCount.ToString();
            (statusStrip.ItemLinks[2].Item as IxsafenToolStripItem).Caption = "Отмечено: " + Grid.Checked.Count.ToString();
        }

        public bool ShowStatus
        {
            get { return showStatus; }
            set 
            { 
                showStatus = value;
                statusStrip.Visible = showStatus;
            }
        }

        public bool OpenCardModal
        {
            get { return openCardModal; }
            set { openCardModal = value; }
        }

        [Description("Получить настройки ячейки")]
        public event CellTagEventHandler GetCellTagEvent
        {
            add { Grid.GetCellTagEvent += value; }
            remove { Grid.GetCellTagEvent -= value; }
        }

        [Description("Получить настройки строки")]
        public event CellTagEventHandler GetAllRowTagEvent
        {
            add { Grid.GetAllRowTagEvent += value; }
            remove { Grid.GetAllRowTagEvent -= value; }
        }

        [Description("Получить подсказку для ячейки")]
        public event ToolTipEventHandler CustomToolTip
        {
            add { Grid.CustomToolTip += value; }
            remove { Grid.CustomToolTip -= value; }
        }

        public event EventHandler RefreshGrid;
        protected virtual void OnRefreshGrid(EventArgs e)
        {
            if (RefreshGrid != null)
            {
                RefreshGrid(this, e);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Событие возникает при запросе пользователя на редактирование элементов.
        /// </summary>
        public event DBObjectEventHandler GetCustomCard;
        protected virtual void OnGetCustomCard(DBObjectEventArgs e)
        {
            if (GetCustomCard != null)
            {
                GetCustomCard(this, e);
            }
        }

        /// <summary>
        /// Событие при добавлени элемента
        /// </summary>
        public event ObjectEventHandler AfterObjectAdded;
        protected virtual void OnAfterObjectAdded(ObjectEventArgs e)
        {
            if (AfterObjectAdded != null)
            {
                AfterObjectAdded(this, e);
            }
        }

        /// <summary>
        /// Событие при вставки списка объектов
        /// </summary>
        public event EventHandler AfterObjectsAdded;
        protected virtual void OnAfterObjectsAdded(EventArgs e)
        {
            if (AfterObjectsAdded != null)
            {
                AfterObjectsAdded(this, e);
            }
        }

        /// <summary>
        /// Событие при добавлени элемента
        /// </summary>
        public event ObjectEventHandler BeforeObjectAdded;
        protected virtual void OnBeforeObjectAdded(ObjectEventArgs e)
        {
            if (BeforeObjectAdded != null)
            {
                BeforeObjectAdded(this, e);
            }
        }

        /// <summary>
        /// Событие при создании объекта (не сохранения)
        /// </summary>
        public event ObjectEventHandler BeforeObjectCreated;
        protected virtual void OnBeforeObjectCreated(ObjectEventArgs e)
        {
            if (BeforeObjectCreated != null)
            {
                BeforeObjectCreated(this, e);
            }
        }

        /// <summary>
        /// Событие при добавлении пользователем нового объекта
        /// </summary>
        public event ObjectEventHandler BeforeCreateObject;
        protected virtual void OnBeforeCreateObject(ObjectEventArgs e)
        {
            if (BeforeCreateObject != null)
            {
                BeforeCreateObject(this, e);
            }
        }

        /// <summary>
        /// Событие перед удалением элементов
        /// </summary>
        public event ObjectEventHandler BeforeObjectDeleted;
        protected virtual void OnBeforeObjectDeleted(ObjectEventArgs e)
        {
            if (BeforeObjectDeleted != null)
            {
                BeforeObjectDeleted(this, e);
            }
        }

        /// <summary>
        /// Событие после удаления элементов
        /// </summary>
        public event ObjectEventHandler AfterObjectDeleted;
        protected virtual void OnAfterObjectDeleted(ObjectEventArgs e)
        {
            if (AfterObjectDeleted != null)
            {
                AfterObjectDeleted(this, e);
            }
        }

        /// <summary>
        /// Видимые команды у контрола
        /// </summary>
        public VisibleDataControlCommandEnum VisibleCommands
        {
            get
            {
                return visibleCommandEnum;
            }
            set
            {
                // Outside the designer, a change takes effect on the commands right away.
                visibleCommandEnum = value;
                if (!DesignMode)
                    UpdateStatus();
            }
        }

        bool IShowCard.ShowCachedCard
        {
            get
            {
                return iShowCardShowCachedCard;
            }
            set
            {
                // This setter and UseCachedObject write the same grid flag, so the grid keeps
                // whichever was set last.
                iShowCardShowCachedCard = value;
                Grid.UseCachedObject = value;
            }
        }

        private void Grid_CheckedChanged(object sender, EventArgs e)
        {
            UpdateStatusStrip();
        }

        /// <summary>
        /// The grid calls this for each row. When the control does not build its own list, the
        /// selected filter hides rows here. Then, for any chapter, rows whose status command is
        /// unchecked are hidden as well. Rows are only ever hidden, and visible rows are left to
        /// the grid's default handling.
        /// </summary>
        private void Grid_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            if (!NeedCreateGridRowSource)
            {
                if (SelectedFilter != null)
                {
                    DBObjectList list = Grid.DataSource as DBObjectList;
                    // Rows are checked against the list's bounds before indexing, so an index
                    // outside the list is left alone.
                    if ((e.ListSourceRow >= 0) && (e.ListSourceRow < list.Count))
                    {
                        ObjectBase obj = list[e.ListSourceRow] as ObjectBase;
                        if (obj != null)
                        {
                            bool result = SelectedFilter.CanShowObject(obj);
                            if (!result)
                            {
                                e.Visible = false;
                                e.Handled = true;
                            }
                        }
                    }
                }
            }

            BaseChapter ch = Chapter;
            if (ch is SelectionChapter)
            {
                ch = (ch as SelectionChapter).ChapterForSelection;
            }

            if (ch != null)
            {
                DBObjectList list = Grid.DataSource as DBObjectList;
                if ((e.ListSourceRow >= 0) && (e.ListSourceRow < list.Count))
                {
                    ObjectBase obj = list[e.ListSourceRow] as ObjectBase;
                    if (obj is IElementWithProperties)
                    {
                        // The row's Status link is looked up in the status chapter. If no status
                        // row is found, the key falls back to Status.NULL.
                        Guid statusRowID = (obj as IElementWithProperties).GetLinkValue("Status");
                        StatusRow statusRow = (Part.ActivePart.FindChapter(global::Service.GuidHelper.Status) as StatusChapter).GetStatusRow(statusRowID);

                        // Статус Отсутствует
                        string statusCmdNoticed = ch.Caption + "/Status.NULL";
                        if (statusRow != null)
                            statusCmdNoticed = ch.Caption + "/Status." + statusRow.Name;

                        if (!dictStatusCommandChecked.GetStatusCommandChecked(statusCmdNoticed))
                        {
                            e.Visible = false;
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets this control act as a database filter. The selected filter, if it is a database
        /// filter, and each button filter that is a database filter add their conditions to the
        /// same query, in that order.
        /// </summary>
        void IGridDBFilter.AddFilter(Query q)
        {
            if (SelectedFilter is IGridDBFilter)
            {
                (SelectedFilter as IGridDBFilter).AddFilter(q);
            }

            List<IGridFilter> filters = GetAllFilters();

            // init all buttons filters
            List<IGridButtonFilter> buttonFilters = new List<IGridButtonFilter>();
            foreach (IGridFilter f in filters)
            {
                if (f is IGridButtonFilter)
                {
                    IGridButtonFilter gbf = f as IGridButtonFilter;
                    buttonFilters.Add(gbf);
                }
            }

            foreach (IGridButtonFilter bf in buttonFilters)
            {
                if (bf is IGridDBFilter)
                {
                    (bf as IGridDBFilter).AddFilter(q);
                }
            }
        }

        #region ISelectedItems Members

        DBObjectList ISelectedItems.SelectedItems
        {
            get { return Selected; }
        }

        #endregion

        /// <summary>
        /// Detaches from the source list so that its StructureChanged event no longer references
        /// this control, and drops the list and toolbar references before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            bar = null;
            if (rowsource != null)
                rowsource.StructureChanged -= new EventHandler(RowSource_StructureChanged);
            rowsource = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid and wires its row filter, selection and checked events to the handlers
        /// above. The EnableEditing value set here is overridden by the constructor at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.Grid = new ObjectsGridView();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.contextMenu)).BeginInit();
            ((ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Grid);
            this.panel1.Size = new Size(546, 254);
            // 
            // Grid
            // 
            this.Grid.AutoFilter = false;
            this.Grid.CheckedObjects = new object[0];
            this.Grid.Comparer = null;
            this.Grid.CreateCheckColumn = false;
            this.Grid.CreateStatusColumn = true;
            this.Grid.CreateTypeColumn = true;
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.EnableEditing = true;
            this.Grid.EnableGroup = true;
            this.Grid.EnableMultiEdit = false;
            this.Grid.ExternalEvents = false;
            this.Grid.FilterAutoload = true;
            this.Grid.FilterChapter = null;
            this.Grid.FilterName = "";
            this.Grid.Location = new Point(0, 0);
            this.Grid.LockFilter = false;
            this.Grid.MultiSelect = true;
            this.Grid.MultiSelectionEditingHelper = null;
            this.Grid.Name = "Grid";
            this.Grid.PlainGrid = false;
            this.Grid.PopupMenu = null;
            this.Grid.SelectedObject = null;
            this.Grid.SelectedObjects = new object[0];
            this.Grid.SetNodesStyle = true;
            this.Grid.Size = new Size(546, 254);
            this.Grid.TabIndex = 0;
            this.Grid.UseCachedObject = false;
            this.Grid.CustomRowFilter += new RowFilterEventHandler(this.Grid_CustomRowFilter);
            this.Grid.SelectionChanged += new EventHandler(this.Grid_SelectionChanged);
            this.Grid.CheckedChanged += new EventHandler(this.Grid_CheckedChanged);
            // 
            // IxsafenDataGridView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "IxsafenDataGridView";
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.contextMenu)).EndInit();
            ((ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
