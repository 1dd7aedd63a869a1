/*
 * Wraps an IxsafenChildRowsDataControl (Grid) and its inner ObjectsGridView (Tree) as a
 * form-designer control, passing options, commands and events straight through to them. The form
 * hands it an object list through SetObjects; the element at Index becomes obj. UpdateControls
 * then builds the view filter with LoadFilter and binds obj as a Row, using the comparer made from
 * SortName, Direction and EnableManualSort. The objectSetted flag gates this work: until the first
 * SetObjects, filter and chapter changes are only stored, except that filter changes load at once
 * in design mode. lockChanged keeps Tree change notifications raised during binding from reaching
 * OnChanged. SaveObject walks child rows recursively, creating, saving and deleting them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using Calculation.Database.Filters;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Hosts an IxsafenChildRowsDataControl and exposes its options and events to the form designer;
    /// most members forward either to Grid or to its inner view, Tree.
    /// </summary>
    [ToolboxBitmap(typeof(FormChildObjectsGrid), "ToolBox.Grid-Group By.png")]
    public class FormChildObjectsGrid : BaseFormControl, IDataFormElement, 
        IShowElement, 
        IDataFormSaveable, IShowCard, Calculation.Controls.Interfaces.ISelectedItems
    {
        /// <summary>
        /// The bound list is kept so that SetObject can replace this control's element and rebind.
        /// </summary>
        DBObjectList objects;
        /// <summary>
        /// True only while UpdateControls assigns the comparer, row and status to Grid.
        /// Tree_Changed drops notifications while it is set.
        /// </summary>
        bool lockChanged = false;
        /// <summary>
        /// Element at Index, or null when the list is null or too short.
        /// </summary>
        DBObject obj;
        /// <summary>
        /// Backing field for Direction. Its default is Ascending, the first value of
        /// ListSortDirection.
        /// </summary>
        ListSortDirection direction;
        /// <summary>
        /// Created in InitializeComponent. Tree and most forwarding members dereference it, so it
        /// must not be replaced with null.
        /// </summary>
        public IxsafenChildRowsDataControl Grid;

        /// <summary>
        /// Constructor defaults override some InitializeComponent values: UseCachedObject ends up
        /// true although the designer code sets it false.
        /// </summary>
        public FormChildObjectsGrid()
        {
            // Must run first, because every setter below writes through to Grid or Tree.
            InitializeComponent();
            SetNewAsChild = true;
            EnableEditing = true;
            Grid.UseCachedObject = true;
            // Autoloading is switched off because LoadFilter builds the filter itself once an
            // object is set or in design mode.
            Tree.FilterAutoload = false;
            // The handler is removed again in Dispose, so the view does not keep this control
            // alive through the event.
            Tree.Changed += new EventHandler(Tree_Changed);
        }

        #region Представление строки
        /// <summary>
        /// Serialized filter text used as the fallback filter and as the filter's DefaultFilter in
        /// LoadFilter.
        /// </summary>
        string filterBody = null;

       /// <summary>
       /// Stores nothing here; the value lives in Tree.
       /// </summary>
       [DisplayName("Показывать строку автофильтра")]
        public bool AutoFilter
        {
            get
            {
                return Tree.AutoFilter;
            }
            set
            {
                Tree.AutoFilter = value;
            }
        }

        /// <summary>
        /// Passes user changes in the view on as this control's Changed notification, except during
        /// binding.
        /// </summary>
        private void Tree_Changed(object sender, EventArgs e)
        {
            if (lockChanged) return;
            OnChanged();
        }

        /// <summary>
        /// Handlers attach to Tree directly. Removing one needs the same delegate that was added.
        /// </summary>
        [Browsable(false)]
        public event DevExpress.XtraGrid.Views.Base.RowFilterEventHandler CustomRowFilter
        {

            add
            {
                Tree.CustomRowFilter += value;
            }
            remove
            {
                Tree.CustomRowFilter -= value;
            }
        }


        [DisplayName("Устанавливать стиль")]
        public bool SetNodesStyle
        {
            get
            {
                return Tree.SetNodesStyle;
            }

            set
            {
                Tree.SetNodesStyle = value;
            }
        }


        /// <summary>
        /// Sorting and object-filter hooks are forwarded to Tree unchanged.
        /// </summary>
        public event SortObjectEventHandler CustomColumnSort
        {
            add
            {
                Tree.CustomColumnSort += value;
            }
            remove
            {
                Tree.CustomColumnSort -= value;
            }
        }

        public event DBObjectEventHandler CustomObjectFilter
        {

            add
            {
                Tree.CustomObjectFilter += value;
            }
            remove
            {
                Tree.CustomObjectFilter -= value;
            }
        }
        #endregion            

        #region Методы наследуемые от других классов
        /// <summary>
        /// Always reports true. The setter discards its value, so a stored designer value has no
        /// effect.
        /// </summary>
        [Browsable(false)]
        [DisplayName("Редактирование по одинарному щелчку")]
        public bool AlwaysEdit
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reports false, and the setter discards its value.
        /// </summary>
        [Browsable(false)]
        [DisplayName("Требуется подтверждение сохранения")]
        public bool NeedApply
        {
            get
            {
                return false;
            }
            set
            {
            }
        }



        #endregion
        #region Отображаемые свойства        

        /// <summary>
        /// Lists the designer properties this control shows in addition to those the base class
        /// allows.
        /// </summary>
        public override bool FilterProp(string name)
        {
            // Same visible-property set as the card button: these three names are always shown,
            // and others fall back to base.FilterProp.
            string[] names = { "PropName", "ControlText", "ControlFont" };
            List<string> lnames = new List<string>();
            lnames.AddRange(names);
            bool b = lnames.Contains(name);
            if (b) return true;
            return base.FilterProp(name);
        }
        #endregion


        #region Действия при изменении формы
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
        #endregion




        #region Статус

        /// <summary>
        /// Status text is handled entirely by Grid.
        /// </summary>
        public void SetStatus(string name, string text, Image image, object item)
        {            
            Grid.SetStatus(name, text, image, item);
        }
        #endregion




        #region Фильтр
        [Browsable(true)]
        [DisplayName("Отображаемые поля")]
        [Editor(typeof(Controls.Converters.FormChildObjectsGridFilterEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterName
        {
            // Reads the name from Tree, so it reflects whatever Tree currently holds.
            get
            {
                return Tree.FilterName;
            }
            set
            {
                Tree.FilterName = value;
                // Outside design mode the filter is rebuilt only after SetObjects has run, because
                // LoadFilter needs VisibleChapters and the active part.
                if (objectSetted || DesignMode) LoadFilter();
            }

        }

        [Browsable(false)]
        public string FilterBody
        {
            get
            {
                return filterBody;
            }
            set
            {
                filterBody = value;
                // Same guard as FilterName: changing the body before data is bound only stores it.
                if (objectSetted || DesignMode) LoadFilter();
            }

        }

        /// <summary>
        /// Read-only pass-through of the rows the view shows. It is hidden from serialization
        /// because it exists only at runtime.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList ViewRowSource
        {
            get
            {
                return Tree.ViewRowSource;
            }
        }

        /// <summary>
        /// Builds the view filter only once: it does nothing if Tree.filter is already set,
        /// FilterName is null or empty, VisibleChapters is null, or there is no active part.
        /// </summary>
        private void LoadFilter()
        {
            if (Tree.filter == null && FilterName != null && FilterName != string.Empty && VisibleChapters != null)
            {
                if (Part.ActivePart != null)
                {
                    // FilterType must yield a BaseObjectLinkColumnFilter; otherwise filter is null
                    // and the GetObject calls below throw.
                    BaseObjectLinkColumnFilter filter = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
                    // The fresh instance is assigned before anything else, so that the user-filter
                    // branch below can call GetObject on Tree.Filter.
                    Tree.Filter = filter;
                    // FindChapter's result is taken only if it is a ChapterElement; otherwise
                    // FilterChapter becomes null.
                    Tree.FilterChapter = Part.ActivePart.FindChapter(VisibleChapters) as ChapterElement;
                    // A filter stored in the current user's properties under FilterName wins over
                    // FilterBody, but is never read in design mode.
                    if (!DesignMode && User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName) != null)
                    {
                        Tree.Filter = Tree.Filter.GetObject(User.CurrentUser.GetProperty(FilterName));
                    }
                    else Tree.Filter = null;
                    // Without a user filter, FilterBody is parsed; if it fails to parse, the empty
                    // filter of FilterType is used instead.
                    if (Tree.Filter == null)
                    {
                        if (FilterBody != null)
                        {
                            try
                            {
                                Tree.Filter = filter.GetObject(FilterBody);
                            }
                            catch
                            {
                                Tree.Filter = filter;
                            }
                        }
                        else Tree.Filter = filter;
                    }

                    // The parsed FilterBody also becomes the default, so the body can be restored
                    // even when a user filter is active; parse errors here are ignored.
                    if (Tree.Filter != null && FilterBody != null)
                    {
                        try
                        {
                            Tree.Filter.DefaultFilter = filter.GetObject(FilterBody);
                        }
                        catch
                        {
                        }
                    }
                    // Reloads the view once the filter, chapter and default filter are all in
                    // place.
                    Tree.UpdateTree();
                }
            }
        }



        #endregion



        #region Опции   

        /// <summary>
        /// From here on, options store nothing in this class. Each one reads and writes Grid or
        /// Tree, so the designer value ends up in the inner control.
        /// </summary>
        public bool MarkDelete
        {
            get
            {
                return Grid.MarkDelete;
            }
            set
            {
                Grid.MarkDelete = value;
            }
        }

        public bool MultiSelect
        {
            get
            {
                return Grid.MultiSelect;
            }
            set
            {
                Grid.MultiSelect = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Создавать автоматически")]
        public bool AutoCreate
        {
            get
            {
                return Grid.AutoCreate;
            }
            set
            {
                Grid.AutoCreate = value;
            }
        }


        /// <summary>
        /// Maps to Tree.CreateCheckColumn, which decides whether the view gets a check column.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Показывать чекбоксы")]
        public bool ShowCheckBoxes
        {
            get
            {
                return Tree.CreateCheckColumn;
            }
            set
            {
                Tree.CreateCheckColumn = value;
            }
        }

        /// <summary>
        /// The constructor sets this to true after InitializeComponent.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Разрешить редактирование")]
        public bool EnableEditing
        {
            get
            {
                return Tree.EnableEditing;
            }
            set
            {
                Tree.EnableEditing = value;                
            }
        }

        [Browsable(true)]
        [DisplayName("Видимые команды")]
        public IxsafenChildRowsDataControl.VisibleCommandEnum VisibleCommands
        {
            get
            {
                return Grid.VisibleCommands;
            }
            set
            {
                Grid.VisibleCommands = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Показывать тулбар")]
        public bool ShowToolbar
        {
            get
            {
                return Grid.ShowToolbar;
            }
            set
            {
                Grid.ShowToolbar = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Разрешить группировку")]
        public bool EnableGroup
        {
            get
            {
                return Tree.EnableGroup;
            }
            set
            {
                Tree.EnableGroup = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Показывать статус")]
        public bool ShowStatus
        {
            get
            {
                return Grid.ShowStatus;
            }
            set
            {
                Grid.ShowStatus = value;
            }
        }

        /// <summary>
        /// InitializeComponent and the constructor both set this to true.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Устанавливать владельцем")]
        public bool SetNewAsChild
        {
            get
            {
                return Grid.SetNewAsChild;
            }
            set
            {
                Grid.SetNewAsChild = value;
            }
        }

        /// <summary>
        /// InitializeComponent sets false, and the constructor then sets true, so a new control
        /// starts with true.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Кеш. карточка")]
        public bool UseCachedObject
        {
            get
            {
                return Grid.UseCachedObject;
            }
            set
            {
                Grid.UseCachedObject = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Группировать по типам")]
        public Calculation.Controls.CompareChaptersEnum СompareChapters
        {
            get
            {
                return Grid.СompareChapters;
            }
            set
            {
                Grid.СompareChapters = value;
            }
        }

        [Browsable(true)]
        [DisplayName("Показывать диалог при создании новой строки")]
        public bool ShowCreateDialog
        {
            get
            {
                return Grid.ShowCreateDialog;
            }
            set
            {
                Grid.ShowCreateDialog = value;
            }
        }

        /// <summary>
        /// LoadFilter needs this, because it looks up the filter chapter through it. A null value,
        /// as InitializeComponent sets, stops any filter from loading.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Видимые разделы")]
        [Editor(typeof(Controls.Converters.FormChildGridVisibleChaptersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string VisibleChapters
        {
            get
            {
                return Grid.VisibleChapters;
            }
            set
            {
                Grid.VisibleChapters = value;
                // Unlike FilterName and FilterBody, this setter does not reload in design mode,
                // because LoadFilter needs an active part.
                if (objectSetted) LoadFilter();
            }
        }

        #endregion

        #region IDataFormElement Members

        /// <summary>
        /// Stores the list and picks the element at Index; if the list is null or too short, obj
        /// becomes null and the grid gets a null row.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                // Set before UpdateControls, which returns early while this is false.
                objectSetted = true;
                // For example, a one-element list with Index 0 picks that element, while an empty
                // list sets obj to null.
                if (objs != null && objs.Count > Index)
                {
                    obj = objs[Index];
                }
                else obj = null;
                // Runs on every call, including with a null obj, so a short list clears the bound
                // row of a visible control.
                UpdateControls();
            }
            finally { }
        }

        bool IDataFormElement.ObjectSetted
        {
            get
            {
                return objectSetted;
            }
        }
        #endregion

        private bool objectSetted = false;




        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        #region Вызовы методов Grid
        /// <summary>
        /// Reloads the view only; it neither rebinds the row nor reloads the filter.
        /// </summary>
        public void UpdateData()
        {
            Grid.UpdateTree();
        }

        public event EventHandler RefreshGrid
        {
            add
            {
                Grid.RefreshGrid += value;
            }
            remove
            {
                Grid.RefreshGrid -= value;
            }
        }


        /// <summary>
        /// The inner view refreshes first, then this control repaints.
        /// </summary>
        public override void Refresh()
        {
            Tree.Refresh();
            base.Refresh();
        }

        /// <summary>
        /// Grid.Grid is the same view that Tree returns.
        /// </summary>
        public void RefreshCurrentRow()
        {
            Grid.Grid.RefreshCurrentRow();
        }


        /// <summary>
        /// Returns null only when Grid is null, which callers such as Dispose check for.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ObjectsGridView Tree
        {
            get
            {
                if (Grid != null) return Grid.Grid;
                return null;
            }
        }

        public Command FindCommand(string name)
        {
            return Grid.FindCommand(name);
        }

        public void RemoveCommand(string name)
        {
            Grid.RemoveCommand(name);
        }

        /// <summary>
        /// By default the command goes on the toolbar only, without a context-menu entry or a group
        /// break. How nextCom positions it is up to Grid.
        /// </summary>
        public Calculation.Controls.Command InsertCommand(string name, string text, Image image, string nextCom, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false)
        {
            return Grid.InsertCommand(name, text, image, nextCom, toolbarItem, contextMenuItem, beginGroup);
        }

        /// <summary>
        /// Same defaults as InsertCommand, with no reference command.
        /// </summary>
        public Calculation.Controls.Command AddCommand(string name, string text, Image image, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false)
        {
            return Grid.AddCommand(name, text, image, toolbarItem, contextMenuItem, beginGroup);
        }



        #endregion


        bool hidded = false;
        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }



  
        /// <summary>
        /// Passed straight to Tree.
        /// </summary>
        [DisplayName("Разрешить одновременное редактирование")]
        [Description("Разрешить одновременное редактирование нескольких ячеек в одной колонке")]
        public bool EnableMultiEdit
        {
            get
            {
                return Tree.EnableMultiEdit;
            }
            set
            {
                Tree.EnableMultiEdit = value;
            }
        }


        /// <summary>
        /// Loads the filter first, then binds the row with the current sort comparer, with
        /// lockChanged raised during the binding.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted) return;

            // Runs before the visibility check, so the filter is built even for a hidden control.
            // Its own guards make repeat calls cheap.
            LoadFilter();

            // A hidden control that has never been bound skips the binding; OnVisibleChanged binds
            // it later, the first time it becomes visible.
            if (Visible || Grid.Row != null)
            {
                lockChanged = true;
                try
                {
                    // Comparer builds a new instance on each read. It is assigned before Row, so
                    // the row is bound with the current sort settings.
                    Grid.Comparer = Comparer;
                    // obj may be a DBObject that is not a Row; the cast then yields null and the
                    // grid is emptied.
                    Grid.Row = obj as Row;
                    // Status is refreshed inside the lock, so changes it causes in the view do not
                    // reach OnChanged.
                    Grid.UpdateStatus();

                }
                finally
                {
                    lockChanged = false;
                }
            }
        }

        public void UpdateStatus()
        {
            Grid.UpdateStatus();
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Binds only when no row is bound yet. A control that already shows a row is not
            // rebound just because it becomes visible again.
            if (Visible && Grid.Row == null) UpdateControls();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The inner view does not follow the control's font by itself, so it is copied across.
            Tree.Font = this.Font;
        }




        #region IListElement Members

        /// <summary>
        /// Replaces only this control's element; indexes other than Index, or out of range, are
        /// ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // For example, with a list of 3 and Index 1, SetObject(x, 1) replaces element 1 and
            // rebinds, while SetObject(x, 2) or SetObject(x, 5) does nothing.
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }


        #endregion



        #region Путь для сохранения

        /// <summary>
        /// Recursively persists child rows: new rows are created, changed rows are saved only if
        /// manual editing is allowed, and rows deleted from this row are then removed through the
        /// bound Grid.Row connector.
        /// </summary>
        private void SaveObject(Row row)
        {
            if (row == null) return;
            foreach (ObjectBase childRow in row.ChildRows)
            {
                // Each child is checked out before Create or Save and marked unchanged afterwards,
                // whether or not it was actually saved.
                childRow.SetCheckOut();
                // New rows are created whatever their changed state. Existing rows need both
                // IsChanged and CanManualEdit to be saved.
                if (childRow.IsNew)
                    childRow.Create(true);
                else
                {
                    if (childRow.IsChanged && childRow.CanManualEdit())
                    {
                        childRow.Save(false);
                    }
                }
                childRow.ResetChanged();
                // Children that are not Row objects end the recursion, through the null check at
                // the top.
                SaveObject(childRow as Row);
            }

            // Deletions of this level run after all of its children and their subtrees. They
            // always go through the top bound row's connector, even for nested rows.
            foreach (DBObject delObj in row.DeletedObjects)
            {
                ObjectBase d = delObj as ObjectBase;
                if (d != null) Grid.Row.Connector.DeleteObject(d);
            }
        }
        #endregion

        #region IDataFormSaveable Members

        void IDataFormSaveable.Save()
        {
        }


        #endregion










        #region IListElement Members


        /// <summary>
        /// Row add, delete, exclude, clone and property events are forwarded to Grid; cell-level
        /// events further down go to Tree.
        /// </summary>
        public event ObjectEventHandler AfterObjectAdded
        {
            add
            {
                Grid.AfterObjectAdded += value;
            }
            remove
            {
                Grid.AfterObjectAdded -= value;
            }
        }

        public event EventHandler AfterObjectsAdded
        {
            add
            {
                Grid.AfterObjectsAdded += value;
            }
            remove
            {
                Grid.AfterObjectsAdded -= value;
            }
        }

        public event ObjectEventHandler BeforeObjectAdded
        {
            add
            {
                Grid.BeforeObjectAdded += value;
            }
            remove
            {
                Grid.BeforeObjectAdded -= value;
            }
        }

        public event ObjectEventHandler AfterObjectDeleted
        {
            add
            {
                Grid.AfterObjectDeleted += value;
            }
            remove
            {
                Grid.AfterObjectDeleted -= value;
            }
        }

        public event ObjectEventHandler AfterObjectExcluded
        {
            add
            {
                Grid.AfterObjectExcluded += value;
            }
            remove
            {
                Grid.AfterObjectExcluded -= value;
            }
        }

        public event ObjectEventHandler BeforeObjectDeleted
        {
            add
            {
                Grid.BeforeObjectDeleted += value;
            }
            remove
            {
                Grid.BeforeObjectDeleted -= value;
            }
        }

        public event ObjectEventHandler CloneObjects
        {
            add
            {
                Grid.CloneObjects += value;
            }
            remove
            {
                Grid.CloneObjects -= value;
            }
        }

        /// <summary>
        /// Cell tooltip and tag requests are answered by handlers attached directly to Tree.
        /// </summary>
        [Description("Получить подсказку для ячейки")]
        public event ToolTipEventHandler CustomToolTip
        {

            add
            {
                Tree.CustomToolTip += value;
            }
            remove
            {
                Tree.CustomToolTip -= value;
            }

        }

        [Description("Получить настройки ячейки")]
        public event CellTagEventHandler GetCellTagEvent
        {

            add
            {
                Tree.GetCellTagEvent += value;
            }
            remove
            {
                Tree.GetCellTagEvent -= value;
            }

        }

        [Description("Получить настройки строки")]
        public event CellTagEventHandler GetAllRowTagEvent
        {

            add
            {
                Tree.GetAllRowTagEvent += value;
            }
            remove
            {
                Tree.GetAllRowTagEvent -= value;
            }

        }


        public event ObjectEventHandler BeforeObjectExcluded
        {
            add
            {
                Grid.BeforeObjectExcluded += value;
            }
            remove
            {
                Grid.BeforeObjectExcluded -= value;
            }
        }

        public event ObjectEventHandler BeforeObjectSelectedForAdd
        {
            add
            {
                Grid.BeforeObjectSelectedForAdd += value;
            }
            remove
            {
                Grid.BeforeObjectSelectedForAdd -= value;
            }
        }

        public event ObjectEventHandler BeforeObjectCreated
        {
            add
            {
                Grid.BeforeObjectCreated += value;
            }
            remove
            {
                Grid.BeforeObjectCreated -= value;
            }
        }

        public event PropertyEventHandler BeforePropertyValueChanged
        {
            add
            {
                Grid.BeforePropertyValueChanged += value;
            }
            remove
            {
                Grid.BeforePropertyValueChanged -= value;
            }
        }

        public event CreateFormulaEventHandler CanSelectPropertyValue
        {
            add
            {
                Tree.CanSelectPropertyValue += value;
            }
            remove
            {
                Tree.CanSelectPropertyValue -= value;
            }
        }

        public event CreateFormulaEventHandler SelectPropertyValue
        {
            add
            {
                Tree.SelectPropertyValue += value;
            }
            remove
            {
                Tree.SelectPropertyValue -= value;
            }
        }

        public event PropertyEventHandler AfterPropertyValueChanged
        {
            add
            {
                Grid.AfterPropertyValueChanged += value;
            }
            remove
            {
                Grid.AfterPropertyValueChanged -= value;
            }
        }

        public event ValueChangingEventHandler ValueChanging
        {
            add
            {
                Tree.ValueChanging += value;
            }
            remove
            {
                Tree.ValueChanging -= value;
            }
        }

        public event ValueChangedEventHandler ValueChanged
        {
            add
            {
                Tree.ValueChanged += value;
            }
            remove
            {
                Tree.ValueChanged -= value;
            }
        }

        public event EventHandler CheckedChanged
        {
            add
            {
                Tree.CheckedChanged += value;
            }
            remove
            {
                Tree.CheckedChanged -= value;
            }
        }


        /// <summary>
        /// Selection notifications come from Grid, while CheckedChanged above comes from Tree.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                Grid.SelectionChanged += value;
            }
            remove
            {
                Grid.SelectionChanged -= value;
            }
        }

        #endregion

        /// <summary>
        /// Selection is runtime state held by Grid, so it is hidden from the designer and from
        /// serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Selected
        {
            get
            {
                return Grid.Selected;
            }
            set
            {
                Grid.Selected = value;
            }
        }
        /// <summary>
        /// Checked rows live in Tree. Assigning the list hands it to Tree.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Checked
        {
            get
            {
                return Tree.Checked;
            }
            set
            {
                Tree.Checked = value;
            }
        }

        /// <summary>
        /// Read-only view of Tree's combined selection and check state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList SelectedChecked
        {
            get
            {
                return Tree.SelectedChecked;
            }
        }

        /// <summary>
        /// Virtual, so a derived control can supply its own ordering. Each read returns a new
        /// comparer built from the current sort properties.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual IComparer<DBObject> Comparer
        {
            get
            {
                // A null or empty SortName means no comparer, so the grid keeps its own order; for
                // example SortName "Name" with Descending gives a comparer over that property.
                if (SortName != string.Empty && SortName != null) return new ObjectsGridViewComparer(Direction, SortName, EnableManualSort);
                return null;
            }
        }

        /// <summary>
        /// Defaults to true and is passed to every comparer built from SortName.
        /// </summary>
        bool enableManualSort = true;
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [TypeConverter(typeof(global::Service.CustomBooleanConverter))]
        public bool EnableManualSort
        {
            get
            {
                return enableManualSort;
            }
            set
            {
                enableManualSort = value;
            }
        }

        /// <summary>
        /// Starts empty, so a new control has no comparer until a name is set.
        /// </summary>
        string sortName = string.Empty;
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor(typeof(Calculation.Controls.Converters.PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SortName
        {
            get
            {
                return sortName;
            }
            set
            {
                sortName = value;
            }
        }

        /// <summary>
        /// Matters only while SortName is non-empty, because Comparer ignores it otherwise.
        /// </summary>
        [DisplayName("Направление сортировки")]
        [Category("Сортировка")]
        public ListSortDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        #region IShowCard Members

        /// <summary>
        /// The flag is stored in Grid through its IShowCard implementation.
        /// </summary>
        bool IShowCard.ShowCachedCard
        {
            get
            {
                return (Grid as IShowCard).ShowCachedCard;
            }
            set
            {
                (Grid as IShowCard).ShowCachedCard = value;
            }
        }

        #endregion








        #region Calculation.Controls.Interfaces.ISelectedItems Members

        /// <summary>
        /// The same list as Selected, which is Grid's selection.
        /// </summary>
        Database.DBObjectList Calculation.Controls.Interfaces.ISelectedItems.SelectedItems
        {
            get 
            { 
                return Selected;
            }
        }


        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Components are disposed only when disposing, but the Tree handler is detached on every
        /// call, including finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A newly built delegate with the same target and method compares equal, so this
            // removes the handler added in the constructor.
            if (Tree != null) Tree.Changed -= new EventHandler(Tree_Changed);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout set up in the designer. BeginInit and EndInit bracket Grid's property setup, and
        /// the constructor later overrides UseCachedObject and sets SetNewAsChild and EnableEditing
        /// again.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new IxsafenChildRowsDataControl();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.AutoCreate = false;
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = true;
            this.Grid.Name = "Grid";
            this.Grid.PlainGrid = false;
            this.Grid.SetNewAsChild = true;
            this.Grid.ShowCreateDialog = true;
            this.Grid.ShowStatus = true;
            this.Grid.ShowToolbar = true;
            this.Grid.Size = new System.Drawing.Size(462, 332);
            this.Grid.TabIndex = 0;
            this.Grid.UseCachedObject = false;
            this.Grid.VisibleChapters = null;
            this.Grid.VisibleCommands = IxsafenChildRowsDataControl.VisibleCommandEnum.All;
            // 
            // FormChildObjectsGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.Grid);
            this.Name = "FormChildObjectsGrid";
            this.Size = new System.Drawing.Size(462, 332);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
