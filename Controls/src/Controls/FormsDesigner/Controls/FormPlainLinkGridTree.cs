/*
 * Hosts a link grid with a tree view inside a form element, adding sorting, filter loading and
 * saving of checked links. The grid is built in InitializeComponent, and the tree is reached
 * through it, so most properties and events simply pass through to one of these two inner objects.
 * The form hands in its object list through SetObjects, which picks the object at Index and pushes
 * it into the grid through UpdateControls, together with the comparer built from SortName and
 * Direction. FilterName and FilterBody each rebuild the tree's filter through LoadFilter when set.
 * Save rewrites the shared object list with the own object followed by the child rows of the
 * checked links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Service;
using DevExpress.XtraBars;
using DevExpress.LookAndFeel;
using Calculation.Controls.Interfaces;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using DevExpress.XtraGrid.Views.Base;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormPlainLinkGridTree), "ToolBox.table1.png")]
	public class FormPlainLinkGridTree : BaseFormControl, IDataFormElement, IShowElement, IDataFormSaveable, IShowCard, DevExpress.Utils.Controls.IXtraResizableControl, ISelectedItems
    {
        #region fields
        /// <summary>
        /// Sort direction that Comparer pairs with sortName; it has an effect only when sortName is
        /// non-empty.
        /// </summary>
        private ListSortDirection direction;
        /// <summary>
        /// List last handed in through SetObjects; Save clears and refills this same instance, so
        /// any other holder of the list sees the new contents.
        /// </summary>
        private DBObjectList objects;
        /// <summary>
        /// Raised only while UpdateControls pushes the object into the grid, and lowered in a
        /// finally block even if that push throws.
        /// </summary>
        private bool lockChanged;
        /// <summary>
        /// Element of objects at Index, or null when the list is null or too short.
        /// </summary>
        private DBObject obj;
        /// <summary>
        /// Serialized filter text that LoadFilter parses into both the working filter and the
        /// tree's default filter.
        /// </summary>
        private string filterBody = null;
        /// <summary>
        /// Inner control created in InitializeComponent; Tree and every pass-through member read
        /// it, so none of them may be used before InitializeComponent has run.
        /// </summary>
        private IxsafenPlainLinkDataControl Grid;
        string sortName = string.Empty;
        /// <summary>
        /// Turns true on the first SetObjects call and never turns back; until then UpdateControls
        /// returns at once.
        /// </summary>
        bool objectSetted = false;

        bool hidded = false;
        #endregion

        public FormPlainLinkGridTree()
        {
            // Must run first, because Tree reads Grid, which InitializeComponent creates.
            InitializeComponent();
            // Autoload is off, so the filter comes from the constructor and later from LoadFilter,
            // not from the tree itself.
            Tree.FilterAutoload = false;
            Tree.Changed += new EventHandler(Tree_Changed);
            // Gives the tree an empty filter of its own filter type until FilterName or FilterBody
            // triggers LoadFilter; the as cast yields null if that type is not a
            // BaseObjectLinkColumnFilter.
            Calculation.Database.Filters.BaseObjectLinkColumnFilter f = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
            Tree.Filter = f;
        }

        /// <summary>
        /// Re-raises any change in the tree as this control's own change notification.
        /// </summary>
        private void Tree_Changed(object sender, EventArgs e)
        {
            OnChanged();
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
        /// Handlers are attached directly to the inner tree, so the sender they receive is the
        /// tree, not this control; the same holds for the other events forwarded to Tree below.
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
        /// The check column set here produces the checked links that Save collects.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Показывать чекбоксы")]
        public bool ShowCheckBoxes
        {
            get { return Tree.CreateCheckColumn; }
            set { Tree.CreateCheckColumn = value; }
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
             

        #region IXtraResizableControl
        /// <summary>
        /// Layout sizing for the DevExpress layout: no caption, at least 250 by 200 and at most
        /// 10000 by 10000.
        /// </summary>
        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return false; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get { return new Size(10000, 10000); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get { return new Size(250, 200); }
        }
        #endregion
       
        #region FormPlainLinkGridTree members

        #region FilterProp
        /// <summary>
        /// Answers true at once for PropName, ControlText and ControlFont, and leaves every other
        /// name to the base class.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] nam = new string[] { "PropName", "ControlText" , "ControlFont" } ;
            List<string> p = new List<string>();
            p.AddRange(nam);
            bool check = p.Contains(name);
            if (check) return true;
            else return base.FilterProp(name);
        }
        #endregion

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Copies the font down so that the tree follows the font set on this control.
            Tree.Font = this.Font;
        }

        [Browsable(false)]
        public List<Calculation.Database.Filters.Prop> UserProps
        {
            get
            {
                return Tree.UserProps;
            }
        }

        #region FilterName
        [Browsable(true)]
        [DisplayName("Отображаемые поля")]
        [Editor(typeof(FormLinkGridTreeFilterEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterName
        {
            get
            {
                return Tree.FilterName;
            }
            set
            {
                // The name is stored on the tree before LoadFilter runs, because LoadFilter reads
                // it back through this getter and does nothing while it is null or empty.
                Tree.FilterName = value;
                LoadFilter();
            }
        }
        #endregion

        #region VisibleLinkTemplate
        /// <summary>
        /// This property and the next several delegate straight to the grid, so their values live
        /// only in the grid.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Видимый раздел")]
        [Editor(typeof(FormLinkGridVisibleLinksEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string VisibleLinkTemplate
        {
            get
            {
                return Grid.VisibleLinkTemplate;
            }
            set
            {
                Grid.VisibleLinkTemplate = value;
            }
        }
        #endregion
                
        #region VisibleCommands
        [Browsable(true)]
        [DisplayName("Видимые команды")]
        public PlainVisibleLinkCommandEnum VisibleCommands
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
        #endregion

        #region ShowCreateDialog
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
        #endregion

        #region RemoveWithObject
        [Browsable(true)]
        [DisplayName("Удалять с объектом")]
        public bool RemoveWithObject
        {
            get 
            {
                return Grid.RemoveWithObject;
            }
            set
            {
                Grid.RemoveWithObject = value;
            }
        }
        #endregion

        #region SelectedLinks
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

        /// <summary>
        /// InitializeComponent turns this on, so multiple selection is the default.
        /// </summary>
        public bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }
        #endregion
                
        #region SetNewAsChild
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
        #endregion

        #region AutoCreate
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
        #endregion

        #region SortName
        /// <summary>
        /// Stored only; it reaches the grid through Comparer on the next UpdateControls.
        /// </summary>
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor(typeof(Calculation.Controls.Converters.PropertyEditor),typeof(System.Drawing.Design.UITypeEditor))]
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
        #endregion

        #region Direction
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
        #endregion

        #region AlwaysEdit
        /// <summary>
        /// Always reports true, and the setter ignores its value, so a value assigned in the
        /// designer has no effect.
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
                // nothing
            }
        }
        #endregion

        #region NeedApply
        /// <summary>
        /// Always reports false, and the setter ignores its value.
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
                // nothing
            }
        }
        #endregion

        #region Comparer
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual IComparer<DBObject> Comparer
        {
            // Builds a new comparer on every read whenever SortName is set, and returns null for
            // null or empty, which leaves the grid unsorted by this control.
            get
            {
                if (SortName != string.Empty && SortName != null)
                    return new ObjectsGridViewComparer(this.Direction, SortName, true);
                return null; 
            }
        }
        #endregion

        #region FilterBody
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
                // Rebuilds the filter at once, so setting FilterBody after FilterName reloads the
                // filter a second time with the new text.
                LoadFilter();
            }
        }

        /// <summary>
        /// Runs only when FilterName is set. The filter is picked from the first available source:
        /// the current user's saved property named FilterName (outside the designer), then
        /// FilterBody, then an empty filter. FilterBody is then parsed again as the default filter,
        /// and the tree is rebuilt.
        /// </summary>
        void LoadFilter()
        {
            if (FilterName != null && FilterName != string.Empty)
            {
                // This fresh instance is both the parser, through GetObject, and the empty
                // fallback.
                BaseObjectLinkColumnFilter f = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
                if (Tree.Filter == null)
                    Tree.Filter = f;

                // A filter the user has saved wins outside the designer; in the designer, or when
                // no user or property exists, the filter is cleared so the fallbacks below apply.
                if (!DesignMode && User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName)!=null)
                {
                    Tree.Filter = f.GetObject(User.CurrentUser.GetProperty(FilterName));
                }

                else
                    Tree.Filter = null;


                // Example: with no saved property and FilterBody that fails to parse, the catch
                // leaves the empty filter f; with FilterBody null, f is used directly.
                if (Tree.Filter == null)
                {
                    if (FilterBody != null)
                    {
                        try
                        {

                            Tree.Filter = f.GetObject(FilterBody);
                        }
                        catch
                        {
                            Tree.Filter = f;

                        }
                    }
                    else
                        Tree.Filter = f;
                }

                // Parse failures are swallowed here, so a bad FilterBody leaves the default filter
                // unchanged and does not stop the tree update below.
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
                // The filter is bound to the tree's currently selected chapter before the tree is
                // rebuilt with it.
                Tree.FilterChapter = Tree.SelectedChapter;
                Tree.UpdateTree();
            }
        }
        #endregion

        #region UseCachedObject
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
        #endregion

        #region EnableEditing
        [Browsable(true)]
        [DisplayName("Разрешить редактирование")]
        public bool EnableEditing
        {
            get { return Tree.EnableEditing; }
            set { Tree.EnableEditing = value; }
        }
        #endregion

        #region EnableGroup
        [DisplayName("Панель группировки")]
        [Description("Показывать панель группировки")]
        public bool EnableGroup
        {
            get { return Tree.EnableGroup; }
            set { Tree.EnableGroup = value; }
        }
        #endregion

        #region EnableMultiEdit
        [DisplayName("Разрешить одновременное редактирование")]
        [Description("Разрешить одновременное редактирование нескольких ячеек в одной колонке")]
        public bool EnableMultiEdit
        {
            get { return Tree.EnableMultiEdit; }
            set { Tree.EnableMultiEdit = value; }
        }
        #endregion

        #region SetObjects
        /// <summary>
        /// Stores the list, marks this element as fed, selects the element at Index and refreshes
        /// the grid; the refresh is skipped while the control is hidden.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                // Example: with Count 3 and Index 1 obj is objs[1]; with Count 1 and Index 1 obj
                // becomes null and the grid is given null.
                if (objs != null && objs.Count > Index)
                {
                    obj = objs[Index];
                }
                else
                    obj = null;
                this.UpdateControls();
                
           
            }
            finally
            {
             
            }
        }
        #endregion

        #region ObjectSetted
        /// <summary>
        /// Lets the form tell whether SetObjects has been called at least once.
        /// </summary>
        bool IDataFormElement.ObjectSetted
        {
            get
            {
                return objectSetted;
            }
        }
        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

     
        public override void Refresh()
        {
            base.Refresh();
        }

        #region SetStatus
        public void SetStatus(string name, string text, Image image, object item)
        {
            Grid.SetStatus(name, text, image, item);
        }
        #endregion

        #endregion

        #region Grid
        /// <summary>
        /// The tree view is the grid's own inner grid, so Tree and Grid.Grid are the same object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public LinkGridTreeViews Tree
        {
            get
            {
                return Grid.Grid;
            }
        }
        #endregion

        #region FindCommand
        public Command FindCommand(string name)
        {
            return Grid.FindCommand(name);
        }
        #endregion

        #region RemoveCommand
        public void RemoveCommand(string name)
        {
            Grid.RemoveCommand(name);
        }
        #endregion

        #region InsertCommand
        /// <summary>
        /// These command helpers hand over to the grid; the shorter overloads fill in the remaining
        /// grid arguments with fixed values.
        /// </summary>
        public Command InsertCommand(string name, string text, Image image, string nextCom)
        {
            return Grid.InsertCommand(name, text, image, nextCom);
        }
        #endregion

        #region InsertCommand
        public Command InsertCommand(string name, string text, Image image, string nextCom, bool toolbarItem, bool contextMenuItem)
        {
            return Grid.InsertCommand(name, text, image, nextCom, toolbarItem, contextMenuItem,false,null);
        }
        #endregion

        #region AddCommand
        public Command AddCommand(string name, string text, Image image)
        {
            return Grid.AddCommand(name, text, image,true,false,false,null);
        }
        #endregion

        /// <summary>
        /// Plain stored flag with no effect inside this class.
        /// </summary>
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

        #region events...
        public event EventHandler SelectionChanged
        {
            add
            {
                Tree.SelectionChanged += value;
            }
            remove
            {
                Tree.SelectionChanged -= value;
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
        #endregion

        #region UpdateControls
        /// <summary>
        /// Pushes the current object and comparer into the grid. It does nothing before the first
        /// SetObjects and while the control is hidden; OnVisibleChanged repeats the call when the
        /// control becomes visible.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted) return;
            if (Visible)
            {
                Grid.UpdateStatus();
                lockChanged = true;
                try
                {
                    Grid.Comparer = this.Comparer;
                    // The as cast hands null to the grid when obj is null or is not a Row.
                    Grid.SetObject(obj as Row, null);
                }
                finally
                {
                    lockChanged = false;
                }
            }
        }
        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Catches up on object changes that UpdateControls skipped while the control was
            // hidden.
            if (Visible) UpdateControls();
        }

        #region IDataFormSaveable
        /// <summary>
        /// Rebuilds the object list as the own object at Index, followed by the child row of every
        /// checked link. Objects are kept once by ObjectId. Links with no child row are skipped.
        /// Nothing changes when Index is out of range.
        /// </summary>
        void IDataFormSaveable.Save()
        {
            List<DBObject> objs = new List<DBObject>();
            if (objects != null && objects.Count > Index)
            {
                objs.Add(objects[this.Index]);
                foreach (BaseLink link in Tree.GetCheckedLinks())
                {
                    if (link.ChildRow != null)
                    {
                        bool val = false;
                        // The search also covers the own object added first, so a checked link
                        // whose child row is that same object does not add it a second time.
                        foreach (DBObject o in objs)
                        {
                            if (o != null && o.ObjectId == link.ChildRow.ObjectId) 
                            {
                                val = true;
                                break;
                            }
                        }
                        if (!val) objs.Add(link.ChildRow);
                    }

                }
                // The list is refilled in place rather than replaced, so the form keeps the same
                // list instance.
                objects.Clear();
                foreach (DBObject o in objs)
                    objects.Add(o);
            }
            if (objects != null && obj != null && objects.Count > Index)
            {
                foreach (ObjectBase o in objects)
                    if (!o.IsNew && o.IsChanged)
                        return;
                foreach (ObjectBase o in objects)
                    if (o.IsNew && o.IsChanged)
                        return;
            }
        }
        #endregion

        #region events
        public event PlainLinkDataControlEventHandler AfterLinkAdded
        {
            add
            {
                Grid.AfterLinkAdded += value;
            }
            remove
            {
                Grid.AfterLinkAdded -= value;
            }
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
        /// Attaches to the inner tree control, the same object that Tree returns.
        /// </summary>
        public event MouseEventHandler GridMouseDoubleClick
        {
            add
            {
                Grid.Grid.MouseDoubleClick += value;
            }
            remove
            {
                Grid.Grid.MouseDoubleClick -= value;
            }
        }


        public event PlainLinkDataControlEventHandler BeforeLinkAdded
        {
            add
            {
                Grid.BeforeLinkAdded += value;
            }
            remove
            {
                Grid.BeforeLinkAdded -= value;
            }
        }

        public event PlainLinkDataControlEventHandler AfterLinkRemoved
        {
            add
            {
                Grid.AfterLinkRemoved += value;
            }
            remove
            {
                Grid.AfterLinkRemoved -= value;
            }
        }

        public event PlainLinkDataControlEventHandler BeforeLinkRemoved
        {
            add
            {
                Grid.BeforeLinkRemoved += value;
            }
            remove
            {
                Grid.BeforeLinkRemoved -= value;
            }
        }
        #endregion

        #region IDataFormElement Members


        /// <summary>
        /// Only a replacement at this element's own Index that lies within the current list is
        /// accepted; the list is then passed through SetObjects again, which reselects obj and
        /// refreshes the grid. Other indices are ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == this.Index)
                {
                    objects[index] = obj;
                    (this as IDataFormElement).SetObjects(objects);
                }
            }
        }

        #endregion

        #region IShowCard
        bool IShowCard.ShowCachedCard
        {
            get
            {
                // Both accessors cast the grid to IShowCard and use its value directly.
                return (Grid as IShowCard).ShowCachedCard;
            }
            set
            {
                (Grid as IShowCard).ShowCachedCard = value;
            }
        }

        #endregion

        #region ISelectedItems
        DBObjectList ISelectedItems.SelectedItems
        {
            get 
            {
                // Exposes the grid's selected links as this element's selected items.
                return SelectedLinks;
            }
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid and docks it to fill the control, with the toolbar shown and multiple
        /// selection on; every pass-through member depends on this having run.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new IxsafenPlainLinkDataControl();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = true;
            this.Grid.Name = "Grid";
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
    }
}
