/*
 * Wraps a link grid (Grid) and its inner object link tree (Tree) as a forms designer element that
 * shows the links of the object at position Index in the form's data. Most properties, events and
 * commands forward straight to Grid or Tree. SetObjects stores the object list, picks the object
 * at Index and calls UpdateControls. UpdateControls sets the tree's chapter from FilterChapter,
 * hands over the sort comparer and loads the row into the grid. FilterName and FilterBody both
 * call LoadFilter, which takes the tree's column filter from the current user's saved filter, then
 * the designer's FilterBody, then a blank filter.
 */
using System;
using System.IO.Compression;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;
using Calculation.Controls.Converters;
using Calculation.Controls.Service;
using DevExpress.XtraEditors;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormLinkGridTree), "ToolBox.table2.png")]
    public partial class FormObjectLinkGridTree : BaseFormControl
    , IDataFormElement, IShowElement, IDataFormSaveable, IShowCard, DevExpress.Utils.Controls.IXtraResizableControl
    , Calculation.Controls.Interfaces.ISelectedItems
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Конструктор компонента.
        /// </summary>
        public FormObjectLinkGridTree()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
            
            // LoadFilter loads the filters, not the tree itself. Tree changes are raised again as
            // this control's own change notice.
            Tree.FilterAutoload = false;
            Tree.Changed += Tree_Changed;
            // A blank filter of the tree's filter type, created through its parameterless
            // constructor, gives the tree a filter before any FilterName is set. The as cast
            // yields null if the type is not a BaseObjectLinkColumnFilter.
            BaseObjectLinkColumnFilter filter = Activator.CreateInstance(Tree.FilterType) as Calculation.Database.Filters.BaseObjectLinkColumnFilter;
            Tree.Filter = filter;
        }
        public void SetStatus(string name, string text, System.Drawing.Image image, object item)
        {
            Grid.SetStatus(name, text, image, item);
        }
      
        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
        }
        void Tree_Changed(object sender, EventArgs e)
        {
            this.OnChanged();
        }
        /// <summary>
        /// Read by FilterChapter, where a non-empty value overrides the owning form's chapter.
        /// </summary>
        string chapterName;
        [DisplayName("Раздел")]
        [Description("Наименование раздела, отображаемого в гриде, если отображается  formRow, то укажите имя")]
        public string ChapterName
        {
            get { return chapterName; }
            set { chapterName = value; }
        }
        /// <summary>
        /// Toolbar visibility is stored on Grid, while ShowLinks, ShowChildRows and AutoFilter
        /// below are stored on the tree.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Показывать тулбар")]
        public bool ShowToolbar
        {
            get { return Grid.ShowToolbar; }
            set { Grid.ShowToolbar = value; }
        }
        [DisplayName("Показывать связи")]
        public bool ShowLinks
        {
            get { return Tree.ShowLinks; }
            set { Tree.ShowLinks = value; }
        }
        [DisplayName("Показывать дочерние объекты")]
        public bool ShowChildRows
        {
            get { return Tree.ShowChildRows; }
            set { Tree.ShowChildRows = value; }
        }
        [DisplayName("Показывать строку автофильтра")]
        public bool AutoFilter
        {
            get { return Tree.AutoFilter; }
            set { Tree.AutoFilter = value; }
        }

        /// <summary>
        /// Handlers are attached directly to the tree's event, so this control keeps no handler
        /// list of its own. The other forwarded events in this class work the same way with Grid or
        /// Tree.
        /// </summary>
        [Description("Получить подсказку для ячейки")]
        public event ToolTipEventHandler CustomToolTip
        {
            add { Tree.CustomToolTip += value; }
            remove { Tree.CustomToolTip -= value; }
        }
        [Description("Получить настройки ячейки")]
        public event CellTagEventHandler GetCellTagEvent
        {
            add { Tree.GetCellTagEvent += value; }
            remove { Tree.GetCellTagEvent -= value; }
        }
        public event BeforeExpandObjectEventHandler BeforeExpandEvent
        {
            add { Tree.BeforeExpandObject += value; }
            remove { Tree.BeforeExpandObject -= value; }
        }

        /// <summary>
        /// Layout hosts get no caption and a size range from 250 by 200 up to 10000 by 10000.
        /// </summary>
        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible { get { return false; } }
        System.Drawing.Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize { get { return new Size(10000, 10000); } }
        System.Drawing.Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize { get { return new Size(250, 200); } }

        /// <summary>
        /// Reports true for PropName, ControlText and ControlFont whatever the base class says. Any
        /// other name is left to the base FilterProp.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] arr = new string[] { "PropName", "ControlText", "ControlFont" };
            List<string> list = new List<string>();
            list.AddRange(arr);
            bool filter = list.Contains(name);
            if (filter)
                return true;
            return base.FilterProp(name);
        }
        /// <summary>
        /// Always reads true and ignores assignment. NeedApply below does the same with false. Both
        /// are hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        [DisplayName("Редактирование по одинарному щелчку")]
        public bool AlwaysEdit
        {
            get { return true; }
            set { }
        }
        [Browsable(false)]
        [DisplayName("Требуется подтверждение сохранения")]
        public bool NeedApply
        {
            get { return false; }
            set { }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// Copies each font change to the tree so it matches this control's font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Tree.Font = this.Font;
        }
        [Browsable(false)]
        private List<Database.Filters.Prop> UserProps
        {
            get { return Tree.UserProps; }
        }
        /// <summary>
        /// Setting the name reloads the filter at once through LoadFilter. A null or empty name
        /// makes LoadFilter do nothing, so the current tree filter stays in place.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Отображаемые поля")]
        [Editor(typeof(Converters.FormObjectLinkGridTreeFilterEditor), typeof(System.Drawing.Design.UITypeEditor))]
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
        public event DBObjectEventHandler GetCustomCard
        {
            add { Grid.GetCustomCard += value; }
            remove { Grid.GetCustomCard -= value; }
        }
        [DisplayName("Устанавливать стиль")]
        public bool SetNodesStyle
        {
            get { return Tree.SetNodesStyle; }
            set { Tree.SetNodesStyle = value; }
        }

        /// <summary>
        /// These command and display options are stored on the grid, so values set in the designer
        /// go straight into it.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Видимые команды")]
        public VisibleObjectLinkCommandEnum VisibleCommands
        {
            get { return Grid.VisibleCommands; }
            set { Grid.VisibleCommands = value; }
        }
        [Browsable(true)]
        [DisplayName("Показывать заголовки разделов")]
        public bool ShowLinkTemplates
        {
            get { return Grid.ShowLinkTemplates; }
            set { Grid.ShowLinkTemplates = value; }
        }
        [Browsable(true)]
        [DisplayName("Показывать диалог при создании новой строки")]
        public bool ShowCreateDialog
        {
            get { return Grid.ShowCreateDialog; }
            set { Grid.ShowCreateDialog = value; }
        }
        [Browsable(true)]
        [DisplayName("Удалять с объектом")]
        public bool RemoveWithObject
        {
            get { return Grid.RemoveWithObject; }
            set { Grid.RemoveWithObject = value; }
        }
        /// <summary>
        /// The selection properties below are hidden from the designer and not serialized, since
        /// they only carry run-time state read from or written to the grid or tree.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public LinkList SelectedLinks
        {
            get
            {
                return Grid.SelectedLinks;
            }
            set
            {
                Grid.SelectedLinks = value;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectBaseList SelectedRows
        {
            get
            {
                return Grid.SelectedRows; 
            }
            set
            {
                Grid.SelectedRows = value; 
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row SelectedRow
        {
            get
            {
                return this.Tree.SelectedRow;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object CurrentCellValue
        {
            get { return Tree.CurrentCellValue; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Row Row
        {
            get
            {
                return Tree.Row;
            }
            set
            {
                Tree.Row = value;
            }
        }
        [Description("Отображение строки")]
        public event FilterNodeEventHandler CustomRowFilter
        {
            add { Tree.CustomRowFilter += value; }
            remove { Tree.CustomRowFilter -= value; }
        }
        [Description("Получить настройки строки")]
        public event CellTagEventHandler GetAllRowTagEvent
        {
            add { Tree.GetAllRowTagEvent += value; }
            remove { Tree.GetAllRowTagEvent -= value; }
        }
        private string sortName = string.Empty;
        private System.ComponentModel.ListSortDirection direction;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Link SelectedLink
        {
            get { return Tree.SelectedLink; }
        }
        public bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }
        [Browsable(true)]
        [DisplayName("Устанавливать владельцем")]
        public bool SetNewAsChild
        {
            get { return Grid.SetNewAsChild; }
            set { Grid.SetNewAsChild = value; }
        }
        [Browsable(true)]
        [DisplayName("Создавать автоматически")]
        public bool AutoCreate
        {
            get { return Grid.AutoCreate; }
            set { Grid.AutoCreate = value; }
        }
        [Browsable(true)]
        [DisplayName("Показывать пустые разделы")]
        public bool ShowEmptyLinkTemplates
        {
            get { return Grid.ShowEmptyLinkTemplates; }
            set { Grid.ShowEmptyLinkTemplates = value; }
        }
        [Browsable(true)]
        [DisplayName("Показывать объект для которого отображаются свойства")]
        public bool ShowRow
        {
            get { return Grid.ShowRow; }
            set { Grid.ShowRow = value; }
        }
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor(typeof(Calculation.Controls.Converters.PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SortName
        {
            get { return sortName; }
            set { sortName = value; }
        }
        [DisplayName("Направление сортировки")]
        [Category("Сортировка")]
        public ListSortDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        bool sortChapters = true;
        [DisplayName("Сортировать по типам объектов")]
        [Category("Сортировка")]
        public bool SortChapters
        {
            get { return sortChapters; }
            set { sortChapters = value; }
        }
        /// <summary>
        /// Builds a fresh comparer on each read from SortName, Direction and SortChapters. Returns
        /// null when SortName is null or empty. UpdateControls passes the result to the grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual System.Collections.Generic.IComparer<DBObject> Comparer
        {
            get
            {
                if (SortName != string.Empty && SortName != null)
                    return new ObjectsGridViewComparer(Direction, SortName, true) { SortChapters = SortChapters };
                else
                    return null;
            }
        }
        /// <summary>
        /// Filter text set in the designer. LoadFilter uses it as the active filter when the user
        /// has no saved filter, and always parses it into the tree filter's DefaultFilter.
        /// </summary>
        string filterBody = null;
        [Browsable(false)]
        public string FilterBody
        {
            get { return filterBody; }
            set { filterBody = value; LoadFilter(); }
        }
        /// <summary>
        /// Does nothing while FilterName is null or empty. Otherwise it picks the active filter in
        /// this order: the current user's property named FilterName (at run time only), then
        /// FilterBody, then a blank filter of the tree's type. It then refreshes the tree.
        /// </summary>
        void LoadFilter()
        {
            if (FilterName != null && FilterName != string.Empty)
            {
                // A fresh blank filter serves both as the parser for stored filter text and as the
                // fallback filter.
                BaseObjectLinkColumnFilter filter = Activator.CreateInstance(Tree.FilterType) as Calculation.Database.Filters.BaseObjectLinkColumnFilter;
                Tree.FilterChapter = FilterChapter;
                if (Tree.Filter == null)
                    Tree.Filter = filter;
                // In the designer, or with no current user or no saved property, the filter is
                // cleared here so the FilterBody branch below runs.
                if (DesignMode == false && User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName) != null)
                {
                    Tree.Filter = filter.GetObject(User.CurrentUser.GetProperty(FilterName));
                }
                else
                    Tree.Filter = null;
                if (Tree.Filter == null)
                {
                    if (FilterBody != null)
                    {
                        // FilterBody text that cannot be parsed falls back to the blank filter
                        // instead of failing the load.
                        try
                        {
                            Tree.Filter = filter.GetObject(FilterBody);
                        }
                        catch (Exception)
                        {
                            Tree.Filter = filter;
                        }
                    }
                    else
                        Tree.Filter = filter;
                }
                // DefaultFilter is parsed from FilterBody even when a user's saved filter is
                // active, so the two are held separately. Parse errors leave DefaultFilter
                // unchanged.
                if (Tree.Filter != null && FilterBody != null)
                {
                    try
                    {
                        Tree.Filter.DefaultFilter = Tree.Filter.GetObject(FilterBody);
                    }
                    catch
                    {

                    }
                }
                // The chapter set at the start is replaced with the tree's selected chapter before
                // the tree is rebuilt.
                Tree.FilterChapter = Tree.SelectedChapter;
                Tree.UpdateTree();
            }
        }
        /// <summary>
        /// Starts from the owning form's chapter when that chapter has properties. A non-empty
        /// ChapterName overrides it: first Part.GetChapter by name, then a search of the form's
        /// FormRows by site name or ChapterName, where the last match wins. If ChapterName is set
        /// but nothing matches, the result is null even when the form's chapter was found. With no
        /// form and no ChapterName it is also null.
        /// </summary>
        internal ChapterElement FilterChapter
        {
            get
            {
                FormObjectLinkGridTree control = this;
                ChapterElement filterChapter = null;
                DBObject obj = null;
                if (control != null && control.FormControl != null)
                {
                    if (control.FormControl.Chapter.Properties.Count > 0)
                    {
                        filterChapter = control.FormControl.Chapter;
                        obj = control.FormControl.Row;
                    }
                }
                if (control.ChapterName != null && control.ChapterName != string.Empty)
                {
                    Calculation.Database.BaseChapter chap = Part.GetChapter(control.ChapterName);

                    if (chap != null)
                    {
                        filterChapter = chap.IChapter as Calculation.Database.ChapterElement;
                    }
                    else
                    {
                        filterChapter = null;
                    }
                    if (filterChapter == null && control.FormControl != null)
                    {
                        foreach (FormRow fr in control.FormControl.FormRows)
                        {
                            if (fr.Site.Name == control.ChapterName ||
                                fr.ChapterName == control.ChapterName)
                            {
                                filterChapter = fr.Chapter;
                            }
                        }
                    }
                }
                return filterChapter;
            }
        }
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
        /// <summary>
        /// Marks the element as having data and keeps the whole list so SetObject can replace one
        /// entry later. Index -1 or an Index past the end gives a null object. For example, Index 1
        /// with a one-item list yields null.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                if (objs != null && objs.Count>Index && Index != -1)
                {

                    obj = objs[Index];
                }
                else
                    obj = null;
                UpdateControls();
            }
            finally
            {
                
            }
        }
        /// <summary>
        /// The list from the last SetObjects call, and the object at Index within it.
        /// </summary>
        DBObjectList objects;
        DBObject obj;
        /// <summary>
        /// Set by the first SetObjects call and never cleared here. UpdateControls checks it.
        /// </summary>
        bool objectSetted = false;
        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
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
        /// Reloads the tree's data before the base repaint.
        /// </summary>
        public override void Refresh()
        {
                Tree.RefreshData();
            base.Refresh();
        }
        /// <summary>
        /// Tree is not a separate child control. It is the inner Grid property of the grid control,
        /// so the two always refer to the same pair.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ObjectLinkTree Tree
        {
            get
            {
                return Grid.Grid;
            }
        }
        /// <summary>
        /// Command lookup, insertion and addition all go to the grid's command list.
        /// </summary>
        public Command FindCommand(string name)
        {
            return Grid.FindCommand(name);
        }
        public void RemoveCommand(string name)
        {
            Grid.RemoveCommand(name);
        }
        public Command InsertCommand(string name, string text, System.Drawing.Image image, string nextCom)
        {
            return Grid.InsertCommand(name, text, image, nextCom);
        }
        /// <summary>
        /// Same as the four-argument form, but the caller chooses toolbar and context menu
        /// placement. The grid's last two arguments are fixed to false and null.
        /// </summary>
        public Command InsertCommand(string name, string text, System.Drawing.Image image, string nextCom, bool toolbarItem, bool contextMenuItem)
        {
            return Grid.InsertCommand(name, text, image, nextCom, toolbarItem, contextMenuItem, false, null);
        }
        /// <summary>
        /// Добавление команды
        /// </summary>
        /// <param name="name">Название</param>
        /// <param name="text">Текст на тулбаре</param>
        /// <param name="image">Рисунок</param>
        public Command AddCommand(string name, string text, System.Drawing.Image image)
        {
            return Grid.AddCommand(name, text, image, true, false, false, null);
        }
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
        /// Does nothing until SetObjects has run once, so becoming visible before data arrives
        /// pushes nothing to the grid.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted)
                return;
            Tree.FilterChapter = FilterChapter;
            Grid.UpdateStatus();
            // lockChanged stays set while the grid is loaded. The finally block clears it even if
            // loading throws.
            lockChanged = true;
            try
            {
                // The comparer is given to the grid before the row. An object that is not a Row is
                // passed as null because of the as cast.
                Grid.Comparer = Comparer;
                if (Index >= 0)
                    Grid.SetObject(obj as Row, null);
            }
            finally
            {
                lockChanged = false;

            }
        }
        /// <summary>
        /// Each time the control becomes visible, the chapter, status, comparer and row are pushed
        /// to the grid again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                UpdateControls();
        }
        private bool lockChanged = false;

        #region ObjectLinkDataControl Members
        public event LinkDataControlEventHandler AfterLinkAdded
        {
            add { Grid.AfterLinkAdded += value; }
            remove { Grid.AfterLinkAdded -= value; }
        }

        public event ValueChangingEventHandler ValueChanging
        {
            add { Grid.Grid.ValueChanging += value; }
            remove { Grid.Grid.ValueChanging -= value; }
        }
        public event ValueChangedEventHandler ValueChanged
        {
            add { Grid.Grid.ValueChanged += value; }
            remove { Grid.Grid.ValueChanged -= value; }
        }
        public event MouseEventHandler GridMouseDoubleClick
        {
            add { Grid.Grid.MouseDoubleClick += value; }
            remove { Grid.Grid.MouseDoubleClick -= value; }
        }
        public event LinkDataControlEventHandler BeforeLinkAdded
        {
            add { Grid.BeforeLinkAdded += value; }
            remove { Grid.BeforeLinkAdded -= value; }
        }
        public event EventHandler SelectedChanged
        {
            add { Tree.SelectedChanged += value; }
            remove { Tree.SelectedChanged -= value; }
        }
        public event CreateFormulaEventHandler SelectPropertyValue
        {
            add { Tree.SelectPropertyValue += value; }
            remove { Tree.SelectPropertyValue -= value; }
        }
        public event LinkDataControlEventHandler AfterLinkRemoved
        {
            add { Grid.AfterLinkRemoved += value; }
            remove { Grid.AfterLinkRemoved -= value; }
        }
        public event LinkDataControlEventHandler BeforeLinkRemoved
        {
            add { Grid.BeforeLinkRemoved += value; }
            remove { Grid.BeforeLinkRemoved -= value; }
        }
        #endregion
        #region IDataFormElement Members

        /// <summary>
        /// Acts only for this element's own position within the stored list. The entry is replaced
        /// and the list is run through SetObjects again, so obj and the grid follow. With Index 2
        /// and three stored objects, index 2 is taken and index 1 or 5 is ignored. Nothing happens
        /// before SetObjects has stored a list.
        /// </summary>
        void IDataFormElement.SetObject(Database.DBObject obj, int index)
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

        #endregion
        #region IDataFormSaveable Members

        /// <summary>
        /// Link edits go straight into the row through the tree, so there is nothing left to save.
        /// </summary>
        void IDataFormSaveable.Save()
        {
        }

        #endregion
        #region IShowCard Members

        /// <summary>
        /// Read and written through the grid's own IShowCard implementation.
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

        #endregion

        #region ISelectedItems Members

        /// <summary>
        /// Callers that use ISelectedItems get the grid's selected links.
        /// </summary>
        DBObjectList Calculation.Controls.Interfaces.ISelectedItems.SelectedItems
        {
            get { return SelectedLinks; }
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container only on an explicit Dispose, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new Calculation.Controls.IxsafenObjectLinkDataControl();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = true;
            this.Grid.Name = "Grid";
            this.Grid.ShowEmptyLinkTemplates = true;
            this.Grid.ShowLinkTemplates = true;
            this.Grid.ShowRow = false;
            this.Grid.ShowToolbar = true;
            this.Grid.Size = new System.Drawing.Size(716, 372);
            this.Grid.TabIndex = 0;
            // 
            // FormLinkGridTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.Grid);
            this.Name = "FormLinkGridTree";
            this.Size = new System.Drawing.Size(716, 372);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        
        }
        #endregion

        /// <summary>
        /// Created in InitializeComponent and docked to fill. It is the target of almost every
        /// forwarded property, event and command in this class.
        /// </summary>
        private Calculation.Controls.IxsafenObjectLinkDataControl Grid;
}
}
