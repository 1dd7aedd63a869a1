/*
 * Wraps an IxsafenDataGridView and its inner ObjectsGridView, exposed as Tree, as a form-designer
 * element, and forwards most designer properties and events straight to one of the two. Data
 * arrives either through SetObjects, which picks the object at this element's Index and looks up
 * the browsable property named by PropName, or through RowSource. UpdateControls then pushes the
 * resolved filter chapter, a fresh comparer and either the multi-value property or the row list
 * into the grid. It acts only while the control is visible, so becoming visible runs it again.
 * Column filters are rebuilt by LoadFilter whenever FilterName or FilterBody is set, and chapters
 * are resolved by name against the active part or the form's rows.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;
using Service;
using System.ComponentModel;
using Calculation.Controls.Converters;
using DevXtr = DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using Calculation.Controls.Interfaces;
using DevExpress.Utils.Controls;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls.Converters;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// IShowCard.ShowCachedCard, ISelectedItems.SelectedItems and
    /// IPropertyDescriptorItem.PropertyDescriptor are implemented explicitly, so callers reach them
    /// only through those interface types.
    /// </summary>
    [ToolboxBitmap(typeof(FormObjectGrid), "ToolBox.Grid-2.png")]
    public class FormObjectGrid : BaseFormControl, IDataFormSaveable, IShowCard, DevExpress.Utils.Controls.IXtraResizableControl,
        ISelectedItems, IShowElement, IDataFormElement, IPropertyDescriptorItem
    {
        /// <summary>
        /// Set to true only while UpdateControls assigns the comparer and data, and reset in a
        /// finally block so an exception there cannot leave it set.
        /// </summary>
        private bool lockChanged;
        /// <summary>
        /// Object taken from objects at Index by SetObjects; PropertyObject falls back to it, cast
        /// to ObjectBase, when there is no descriptor.
        /// </summary>
        private DBObject obj;
        /// <summary>
        /// Last list accepted by SetObjects; SetObject replaces one element of it in place and
        /// replays SetObjects on it.
        /// </summary>
        private DBObjectList objects;
        /// <summary>
        /// Filter text parsed by LoadFilter; null means there is no body, and the fallback is an
        /// empty filter instance.
        /// </summary>
        string filterBody = null;
        string propName = null;
        /// <summary>
        /// Descriptor of the PropName property on obj; null when no browsable property matches or
        /// the match is not a PropPropertyDescriptor, which sends UpdateControls down the RowSource
        /// path.
        /// </summary>
        PropPropertyDescriptor pd;
        bool objectSetted = false;
        string chapterName = "";
        /// <summary>
        /// Passed into every comparer that Comparer builds.
        /// </summary>
        bool enableManualSort = true;
        /// <summary>
        /// A null or empty value makes Comparer return null, so no comparer is pushed to the grid.
        /// </summary>
        string sortName = string.Empty;
        ListSortDirection direction = ListSortDirection.Ascending;
        bool hidded = false; 
        public IxsafenDataGridView Grid;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first, because every later step reads Grid or Tree, which
        /// it creates. OnFontChanged(null) copies the starting font into both views. UseCachedRows
        /// and NeedCreateGridRowSource are assigned through this class's setters, which write true
        /// and false to the grid whatever is passed, overriding what InitializeComponent set. A new
        /// instance of Tree.FilterType becomes the starting filter; the as cast leaves it null when
        /// that type is not an ObjectColumnFilter.
        /// </summary>
        public FormObjectGrid()
        {
            InitializeComponent();
            OnFontChanged(null);
            Grid.UseCachedObject = false;
            UseCachedRows = true;
            NeedCreateGridRowSource = false;
            Tree.FilterAutoload = false;
            ObjectColumnFilter filterObj = Activator.CreateInstance(Tree.FilterType) as ObjectColumnFilter;
            Tree.Filter = filterObj;
            Tree.Changed += Tree_Changed;
        }

        /// <summary>
        /// Relays each change notification from the inner view to this element's OnChanged; Dispose
        /// detaches it.
        /// </summary>
        private void Tree_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// The handler is stored on the inner view, not on this control; the other forwarding
        /// events below work the same way, some through Grid and some through Tree.
        /// </summary>
        [Description("Получить настройки ячейки")]
        public event CellTagEventHandler GetCellTagEvent
        {
            add { Tree.GetCellTagEvent += value; }
            remove { Tree.GetCellTagEvent -= value; }
        }

        [Description("Получить настройки строки")]
        public event CellTagEventHandler GetAllRowTagEvent
        {
            add { Tree.GetAllRowTagEvent += value; }
            remove { Tree.GetAllRowTagEvent -= value; }
        }

        [Description("Получить подсказку для ячейки")]
        public event ToolTipEventHandler CustomToolTip
        {
            add { Tree.CustomToolTip += value; }
            remove { Tree.CustomToolTip -= value; }
        }

        new public Size MaximumSize
        {
            get { return base.MaximumSize; }
            set { base.MaximumSize = value; }
        }

        new public Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        #region IXtraResizableControl Members

        /// <summary>
        /// The layout is never told to show a caption for this control.
        /// </summary>
        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return false; }
        }

        /// <summary>
        /// A fixed 10000 by 10000 bound, independent of MaximumSize.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get { return new Size(10000, 10000); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            // With MinimumSize left at Size.Empty the layout gets 250 by 200; any other value, for
            // example 300 by 100, is returned unchanged.
            get
            {
                if (base.MinimumSize != Size.Empty) return base.MinimumSize;
                return new Size(250, 200);
            }
        }

        #endregion

        /// <summary>
        /// Returns true for PropName, ControlText and ControlFont and leaves every other name to
        /// the base rule; for example FilterProp("PropName") is true without the base being asked.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] del = { "PropName", "ControlText", "ControlFont" };
            var list = new List<string>();
            list.AddRange(del);
            var ret = list.Contains(name);
            if (ret) return true;
            return base.FilterProp(name);
        }

        /// <summary>
        /// Copies this control's font onto the inner view and the outer grid so both follow font
        /// changes made in the designer.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Tree.Font = this.Font;
            Grid.Font = this.Font;
            Tree.Font = this.Font;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        [DisplayName("Устанавливать стиль")]
        public bool SetNodesStyle
        {
            get { return Tree.SetNodesStyle; }
            set { Tree.SetNodesStyle = value; }
        }

        /// <summary>
        /// Stored on the inner view, and every assignment reruns LoadFilter, so setting it reloads
        /// the filter and refreshes the tree.
        /// </summary>
        [Browsable(true),DisplayName("Отображаемые поля"),Editor(typeof(FormObjectsGridFilterEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterName
        {
            get
            {
                return Tree.FilterName;
            }
            set
            {
                Tree.FilterName = value;
                LoadFilter();
            }
        }


        [Browsable(true), DisplayName("Видимые команды")]
        public VisibleDataControlCommandEnum VisibleCommands
        {
            get { return Grid.VisibleCommands; }
            set { Grid.VisibleCommands = value; }
        }

        [Browsable(true), DisplayName("Показывать тулбар")]
        public bool ShowToolbar
        {
            get { return Grid.ShowToolbar; }
            set { Grid.ShowToolbar = value; }
        }

        /// <summary>
        /// Always reads false and always writes false to the grid, whatever value is assigned.
        /// </summary>
        [Browsable(false), DisplayName("Проверять данные")]
        public new bool NeedCreateGridRowSource
        {
            get { return false; }
            set { Grid.NeedCreateGridRowSource = false; }
        }

        [Browsable(true), DisplayName("Открывать карточку модально")]
        public bool OpenCardModal
        {
            get { return Grid.OpenCardModal; }
            set { Grid.OpenCardModal = value; }
        }

        [Browsable(true), DisplayName("Показывать статус")]
        public bool ShowStatus
        {
            get { return Grid.ShowStatus; }
            set { Grid.ShowStatus = value; }
        }

        /// <summary>
        /// Maps onto the inner view's CreateCheckColumn flag.
        /// </summary>
        [Browsable(true), DisplayName("Показывать чекбоксы")]
        public bool ShowCheckBoxes
        {
            get { return Tree.CreateCheckColumn; }
            set
            {
                Tree.CreateCheckColumn = value;
            }
        }

        public void SetStatus(string name, string text, Image image, object item)
        {
            Grid.SetStatus(name, text, image, item);
        }

        #region Filters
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
                LoadFilter();
            }
        }

        /// <summary>
        /// Only sets the filter chapter when FilterName is null or empty. Otherwise the filter is
        /// chosen in order: at run time, the current user's property stored under FilterName,
        /// parsed by GetObject; failing that, FilterBody parsed the same way; failing that, or if
        /// parsing throws, an empty instance of Tree.FilterType. Example: in design mode the user
        /// property is skipped, so a valid FilterBody becomes the filter.
        /// </summary>
        private void LoadFilter()
        {
            Tree.FilterChapter = FilterChapter;
            if (FilterName != null && FilterName != string.Empty)
            {
                BaseObjectLinkColumnFilter filterObj = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
                // This assignment is always overwritten by the if/else just below, since both
                // branches write Tree.Filter.
                if (Tree.Filter == null)
                    Tree.Filter = filterObj;
                if (!DesignMode && User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName) != null)
                {
                    Tree.Filter = filterObj.GetObject(User.CurrentUser.GetProperty(FilterName));
                }
                else
                    Tree.Filter = null;
                // Null here when there is no user value or when GetObject returned null for it.
                if (Tree.Filter == null)
                {
                    if (FilterBody != null)
                    {
                        try
                        {
                            Tree.Filter = filterObj.GetObject(FilterBody);
                        }
                        catch
                        {
                            Tree.Filter = filterObj;
                        }
                    }
                    else
                        Tree.Filter = filterObj;
                }
                // FilterBody is also parsed as the default on whichever filter was chosen; a parse
                // error here is swallowed, and the chosen filter stays in place.
                if (Tree.Filter != null && FilterBody != null)
                {
                    try
                    {
                        Tree.Filter.DefaultFilter = Tree.Filter.GetObject(FilterBody);
                    }
                    catch
                    { }
                }
                // Redraws the view with the chosen filter.
                Tree.UpdateTree();
            }
        }



        #endregion

        #region Chapters
        /// <summary>
        /// Returns null for a null or empty ChapterName. The name is first looked up as a chapter
        /// of the active part. When that fails or its IChapter is not a ChapterElement, the form's
        /// rows are scanned for one whose site name or ChapterName equals it. The loop has no
        /// break, so the last match wins: two rows both named "Items" resolve to the second row's
        /// chapter.
        /// </summary>
        Chapter FindChapterByName()
        {
            var self = this;
            ChapterElement newState = null;
            if (self.ChapterName != null && self.ChapterName != string.Empty)
            {
                var part = Part.GetChapter(self.ChapterName);
                if (part != null)
                {
                    newState = part.IChapter as ChapterElement;
                }
                else
                    newState = null;
                if (newState == null)
                {

                    if (self.FormControl != null)
                    {
                        foreach (var fr in self.FormControl.FormRows)
                        {
                            if (fr.Site.Name == self.ChapterName || fr.ChapterName == self.ChapterName)
                            {
                                newState = fr.Chapter;
                            }
                        }
                    }
                }
            }
            return newState;
        }

        /// <summary>
        /// Returns null unless FormControl and its Chapter exist. The form's chapter is the default
        /// only when it has at least one property. A non-empty ChapterName replaces it, using the
        /// same lookup as FindChapterByName, and an unresolved name yields null instead of the
        /// form's chapter. Example: a form chapter with 3 properties and a ChapterName matching
        /// nothing gives null.
        /// </summary>
        internal ChapterElement FilterChapter
        {
            get
            {
                var self = this;
                ChapterElement retState = null;
                if (self != null && self.FormControl != null && self.FormControl.Chapter != null)
                {
                    if (self.FormControl.Chapter.Properties.Count > 0)
                    {
                        retState = self.FormControl.Chapter;
                    }
                    if (self.ChapterName != null && self.ChapterName != string.Empty)
                    {
                        var part = Part.GetChapter(self.ChapterName);
                        if (part != null)
                        {
                            retState = part.IChapter as ChapterElement;
                        }
                        else
                            retState = null;
                        if (retState == null)
                        {
                            if (self.FormControl != null)
                            {
                                foreach (var fr in self.FormControl.FormRows)
                                {
                                    if (fr.Site.Name == self.ChapterName || fr.ChapterName == self.ChapterName)
                                    {
                                        retState = fr.Chapter;
                                    }
                                }
                            }
                        }
                    }
                }
                return retState;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// ValueChanging is raised by the inner view, while ValueChanged below comes from the outer
        /// grid, so the pair is served by two different objects.
        /// </summary>
        public event ValueChangingEventHandler ValueChanging
        {
            add { Tree.ValueChanging += value; }
            remove { Tree.ValueChanging -= value; }
        }

        public new event ValueChangedEventHandler ValueChanged
        {
            add { Grid.ValueChanged += value; }
            remove { Grid.ValueChanged -= value; }
        }

        public new event DBObjectEventHandler GetCustomCard
        {
            add { Grid.GetCustomCard += value; }
            remove { Grid.GetCustomCard -= value; }
        }

        /// <summary>
        /// Attaches to Grid.Grid, the same inner view that Tree returns.
        /// </summary>
        public event MouseEventHandler GridMouseDoubleClick
        {
            add { Grid.Grid.MouseDoubleClick += value; }
            remove { Grid.Grid.MouseDoubleClick -= value; }
        }
        #endregion

        /// <summary>
        /// Always true, and assignments are discarded.
        /// </summary>
        [Browsable(false), DisplayName("Редактирование по одинарному щелчку")]
        public bool AlwaysEdit
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Always false, and assignments are discarded.
        /// </summary>
        [Browsable(false), DisplayName("Требуется подтверждение сохранения")]
        public new bool NeedApply { get { return false; } set { } }

        public new bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }

        [Browsable(true), DisplayName("Разрешить фильтровать записи")]
        public new bool CanFilterRows { get { return Grid.CanFilterRows; } set { Grid.CanFilterRows = value; } }

        [Browsable(true), DisplayName("Разрешить редактирование")]
        public bool EnableEditing { get { return Tree.EnableEditing; } set { Tree.EnableEditing = value; } }

        [Browsable(true), DisplayName("Кеш. карточка")]
        public bool UseCachedObject
        {
            get { return Grid.UseCachedObject; }
            set { Grid.UseCachedObject = value; }
        }

        [Browsable(true), DisplayName("Группировать по типам")]
        public CompareChaptersEnum СompareChapters
        {
            get { return Grid.СompareChapters; }
            set { Grid.СompareChapters = value; }
        }

        /// <summary>
        /// Fixed at true: the getter ignores the grid, and the setter writes true to the grid
        /// whatever value is given.
        /// </summary>
        [Browsable(false), DisplayName("Кеш. объекты"), Description("При добалении удалении объекты сохраняются в БД или нет")]
        public new bool UseCachedRows
        {
            get { return true; }
            set { Grid.UseCachedRows = true; }
        }

        [Browsable(true), DisplayName("Режим добавления"), Description("Режим добавления существующих объектов в список")]
        public bool AddMode
        {
            get { return Grid.AddMode; }
            set { Grid.AddMode = value; }
        }

        [DisplayName("Панель группировки"), Description("Показывать панель группировки")]
        public bool EnableGroup
        {
            get { return Tree.EnableGroup; }
            set { Tree.EnableGroup = value; }
        }

        [DisplayName("Разрешить одновременное редактирование"), Description("Разрешить одновременное редактирование нескольких ячеек в одной колонке")]
        public bool EnableMultiEdit
        {
            get { return Tree.EnableMultiEdit; }
            set { Tree.EnableMultiEdit = value; }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData); 
        }


        /// <summary>
        /// Reloads the grid data through UpdateControls before repainting; RefreshControl does the
        /// reload without the repaint.
        /// </summary>
        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }

        public void RefreshControl()
        {
            UpdateControls();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectsGridView Tree
        {
            get { return Grid.Grid; }
        }

        [Browsable(true), DisplayName("Показывать диалог при создании новой строки")]
        public bool ShowCreateDialog
        {
            get { return Grid.ShowCreateDialog; }
            set { Grid.ShowCreateDialog = value; }
        }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList RowSource
        {
            // When the grid has no chapter yet, ChapterName is reassigned its own value, which
            // reruns chapter resolution that may have been skipped while no part was active. The
            // comparer is set only if the grid has none, and UpdateControls replaces it on each
            // run.
            get
            {
                return Grid.RowSource;
            }
            set
            {
                if (Grid.Chapter == null)
                {
                    ChapterName = chapterName;
                }
                if (Grid.Comparer == null)
                    Grid.Comparer = Comparer;
                Grid.RowSource = value;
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


        public Command InsertCommand(string name, string text, Image image, string nextCom, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false)
        {
            return Grid.InsertCommand(name, text, image, nextCom, toolbarItem, contextMenuItem, beginGroup);
        }

        public Command AddCommand(string name, string text, Image image, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false)
        {
            return Grid.AddCommand(name, text, image, toolbarItem, contextMenuItem, beginGroup);
        }

        /// <summary>
        /// Does nothing while hidden; OnVisibleChanged calls it again once the control is shown.
        /// When the bound property holds a MultiValueObjectBase, the grid receives it through
        /// MultiValue. Otherwise the filter chapter's properties are reloaded into the view, and
        /// the grid's own RowSource is assigned back to it, so the grid takes its current list
        /// again with the fresh comparer. The comparer is rebuilt from SortName on every run, so
        /// sort settings changed since the last run take effect here.
        /// </summary>
        public void UpdateControls()
        {
            if (Visible)
            {
                if (PropertyMultiValueObject != null)
                {
                    Tree.FilterChapter = FilterChapter;
                    Grid.UpdateStatus();
                    lockChanged = true;
                    try
                    {
                        Grid.Comparer = Comparer;
                        Grid.MultiValue = PropertyMultiValueObject;
                    }
                    finally
                    {
                        lockChanged = false;
                    }
                }
                else
                {
                    Tree.FilterChapter = FilterChapter;
                    // GetProps runs only when a filter chapter was resolved.
                    if(Tree.FilterChapter != null)
                        Tree.GetProps(Tree.FilterChapter, true);
                    Grid.UpdateStatus();
                    lockChanged = true;
                    try
                    {
                        Grid.Comparer = Comparer;
                        Grid.RowSource = RowSource;
                    }
                    finally
                    {
                        lockChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// The filter chapter is refreshed first so the view rebuilds its columns for the current
        /// chapter.
        /// </summary>
        public void RecreateColumns()
        {
            Tree.FilterChapter = FilterChapter;
            Tree.RecreateColumns();
        }

        /// <summary>
        /// Brings the grid up to date once shown, because UpdateControls skips its work while the
        /// control is hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                UpdateControls();
        }

        void IDataFormSaveable.Save()
        {
        }

        /// <summary>
        /// Only stored; the next SetObjects call uses it to find the descriptor, so a change has no
        /// effect before then.
        /// </summary>
        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get { return propName; }
            set
            { propName = value;}
        }

        [Browsable(false)]
        public PropPropertyDescriptor PropertyDescriptor
        {
            get { return pd; }
        }

        /// <summary>
        /// Null when no descriptor is set or its value is not a MultiValueObjectBase;
        /// UpdateControls uses this to choose between the multi-value path and the row-list path.
        /// </summary>
        MultiValueObjectBase PropertyMultiValueObject
        {
            get
            {
                if (PropertyDescriptor != null)
                {
                    return PropertyDescriptor.Value as MultiValueObjectBase;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Unwraps a multi-value to its Value, and otherwise takes the descriptor value as
        /// ObjectBase; without a descriptor it falls back to obj cast to ObjectBase.
        /// </summary>
        ObjectBase PropertyObject
        {
            get
            {
                if (PropertyDescriptor != null)
                {
                    if (PropertyDescriptor.Value is MultiValueObjectBase)
                        return (PropertyDescriptor.Value as MultiValueObjectBase).Value;
                    else
                        return PropertyDescriptor.Value as ObjectBase;
                }
                else
                    return obj as ObjectBase;
            }
        }

        /// <summary>
        /// Returns before storing anything when PropName is null or empty, so objects and
        /// ObjectSetted stay unchanged. Otherwise it keeps the list. Only when Index is inside the
        /// list does it take the object at Index, make the first browsable property named PropName
        /// the descriptor and run UpdateControls. Example: Index 2 with a 2-item list stores the
        /// list, keeps the earlier obj and pd, and skips the update.
        /// </summary>
        public void SetObjects(DBObjectList objs)
        {
            try
            {
                if (PropName == null || PropName == string.Empty) return;
                objects = objs;
                objectSetted = true;
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    var props = TypeDescriptor.GetProperties(obj);
                    // Cleared before the search, so an object without the property leaves pd null
                    // instead of holding the previous object's descriptor.
                    pd = null;
                    foreach (PropertyDescriptor p in props)
                    {
                        if (p.Name == PropName && p.IsBrowsable)
                        {
                            pd = p as PropPropertyDescriptor;
                            break;
                        }
                    }
                    UpdateControls();
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Acts only when index lies inside the stored list and equals this element's Index; any
        /// other index is ignored. It replaces the element in place and replays SetObjects on the
        /// same list, which finds the descriptor again and refreshes the grid.
        /// </summary>
        public void SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }

        [DisplayName("Раздел"), Description("Наименование раздела, отображаемого в гриде, если отображается  formRow, то укажите имя")]
        public string ChapterName
        {
            get { return chapterName; }
            // A FilterName that is exactly empty is replaced by a new GUID, and that assignment
            // reruns LoadFilter; a null FilterName is left as it is. The chapter is resolved only
            // while a part is active; otherwise Chapter keeps its value until a later RowSource
            // assignment retries.
            set
            {
                chapterName = value;
                if (FilterName == "")
                {
                    FilterName = Guid.NewGuid().ToString();
                }
                if (Part.ActivePart != null)
                {
                    var chapter = FindChapterByName();
                    Chapter = chapter;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseChapter Chapter
        {
            get { return Grid.Chapter; }
            set { Grid.Chapter = value; }
        }

        [Browsable(false)]
        public new event DevExpress.XtraGrid.Views.Base.RowFilterEventHandler CustomRowFilter
        {
            add { Tree.CustomRowFilter += value; }
            remove { Tree.CustomRowFilter -= value; }
        }

        public event SortObjectEventHandler CustomColumnSort
        {
            add { Tree.CustomColumnSort += value; }
            remove { Tree.CustomColumnSort -= value; }
        }

        public event DBObjectEventHandler CustomObjectFilter
        {
            add { Tree.CustomObjectFilter += value; }
            remove { Tree.CustomObjectFilter -= value; }
        }

        /// <summary>
        /// Builds a new comparer on each read from the current Direction, SortName and
        /// EnableManualSort values. Example: SortName "Code" with Descending gives a comparer built
        /// from those values, while SortName "" gives null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IComparer<DBObject> Comparer
        {
            get
            {
                if (SortName != string.Empty && SortName != null)
                    return new ObjectsGridViewComparer(Direction, SortName, enableManualSort);
                else
                    return null;
            }
        }


        /// <summary>
        /// Read only when Comparer builds its next comparer, so changing this alone does not reach
        /// the grid.
        /// </summary>
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [TypeConverter(typeof(CustomBooleanConverter))]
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
        /// Like Direction and EnableManualSort, only stored; the grid sees a change when the next
        /// UpdateControls run builds a new comparer.
        /// </summary>
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor(typeof(PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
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

        public event ObjectEventHandler AfterObjectAdded
        {
            add { Grid.AfterObjectAdded += value; }
            remove { Grid.AfterObjectAdded -= value; }
        }

        public new event EventHandler AfterObjectsAdded
        {
            add { Grid.AfterObjectsAdded += value; }
            remove { Grid.AfterObjectsAdded -= value; }
        }

        public event ObjectEventHandler BeforeObjectAdded
        {
            add { Grid.BeforeObjectAdded += value; }
            remove { Grid.BeforeObjectAdded -= value; }
        }

        [Description("Событие возникает перед показом диалога создания нового объекта")]
        public event ObjectEventHandler BeforeObjectCreated
        {
            add { Grid.BeforeObjectCreated += value; }
            remove { Grid.BeforeObjectCreated -= value; }
        }

        public event ObjectEventHandler AfterObjectDeleted
        {
            add { Grid.AfterObjectDeleted += value; }
            remove { Grid.AfterObjectDeleted -= value; }
        }

        public event ObjectEventHandler BeforeObjectDeleted
        {
            add { Grid.BeforeObjectDeleted += value; }
            remove { Grid.BeforeObjectDeleted -= value; }
        }

        public event CreateFormulaEventHandler CanSelectPropertyValue
        {
            add { Tree.CanSelectPropertyValue += value; }
            remove { Tree.CanSelectPropertyValue -= value; }
        }

        public event CreateFormulaEventHandler SelectPropertyValue
        {
            add { Tree.SelectPropertyValue += value; }
            remove { Tree.SelectPropertyValue -= value; }
        }

        [Description("Событие возникает перед добавлением нового объекта, если пользователь хочет сам обрабатывать нажатие кнопки")]
        public event ObjectEventHandler BeforeCreateObject
        {
            add { Grid.BeforeCreateObject += value; }
            remove { Grid.BeforeCreateObject -= value; }
        }

        /// <summary>
        /// Raised by the inner view, unlike RefreshGrid and SelectionChanged below, which come from
        /// the outer grid.
        /// </summary>
        public new event EventHandler CheckedChanged
        {
            add { Tree.CheckedChanged += value; }
            remove { Tree.CheckedChanged -= value; }
        }

        public new event EventHandler RefreshGrid
        {
            add { Grid.RefreshGrid += value; }
            remove { Grid.RefreshGrid -= value; }
        }

        public new event EventHandler SelectionChanged
        {
            add { Grid.SelectionChanged += value; }
            remove { Grid.SelectionChanged -= value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object CurrentCellValue
        {
            get { return Tree.CurrentCellValue; }
        }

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
        /// Selection is held by the outer grid, while Checked and SelectedChecked below come from
        /// the inner view.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList Selected
        {
            get { return Grid.Selected; }
            set { Grid.Selected = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList Checked
        {
            get { return Tree.Checked; }
            set { Tree.Checked = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList SelectedChecked
        {
            get { return Tree.SelectedChecked; }
        }

        /// <summary>
        /// Reaches the grid's IShowCard implementation through a cast in both directions.
        /// </summary>
        bool IShowCard.ShowCachedCard
        {
            get
            {
                return ((IShowCard)Grid).ShowCachedCard;
            }
            set
            {
                ((IShowCard)Grid).ShowCachedCard = value;
            }
        }

        /// <summary>
        /// Returns the same list as the public Selected property.
        /// </summary>
        DBObjectList ISelectedItems.SelectedItems
        {
            get { return Selected; }
        }

        /// <summary>
        /// Only stored; no code in this class reads it.
        /// </summary>
        public bool Hidded
        {
            get { return hidded; }
            set { hidded = value; }
        }

        /// <summary>
        /// Becomes true on the first SetObjects call with a non-empty PropName, even when Index is
        /// out of range, and nothing here resets it.
        /// </summary>
        public bool ObjectSetted => objectSetted;

        PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor => PropertyDescriptor;

        /// <summary>
        /// Also detaches the Tree.Changed handler attached in the constructor, so the inner view no
        /// longer calls back into this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            Tree.Changed -= Tree_Changed;
        }

        /// <summary>
        /// Creates the outer grid docked to fill this control, with MultiSelect and the toolbar on.
        /// The constructor then overrides its NeedCreateGridRowSource value of true with false.
        /// BeginInit and EndInit bracket the settings so the grid applies them together.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.Location = new Point(0, 0);
            this.Grid.MultiSelect = true;
            this.Grid.Name = "Grid";
            this.Grid.NeedCreateGridRowSource = true;
            this.Grid.PlainGrid = false;
            this.Grid.ShowActualVersions = false;
            this.Grid.ShowBaseVersions = false;
            this.Grid.ShowHaveParent = false;
            this.Grid.ShowNonActualVersions = true;
            this.Grid.ShowToolbar = true;
            this.Grid.Size = new Size(716, 372);
            this.Grid.TabIndex = 0;
            this.Grid.UseCachedObject = false;
            // 
            // FormObjectGrid
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.Grid);
            this.Name = "FormObjectGrid";
            this.Size = new Size(716, 372);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
