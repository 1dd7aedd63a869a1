using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Form control showing the links of the object at Index in a link tree with its commands.
    /// </summary>
    [ToolboxBitmap(typeof(FormLinkGridTree), "ToolBox.table2.png")]
    public class FormLinkGridTree : BaseFormControl, IDataFormElement, IShowElement, IDataFormSaveable,
        DevExpress.Utils.Controls.IXtraResizableControl
    {
        private IxsafenLinkDataControl Grid;
        private DBObjectList objects;
        private DBObject obj;
        private bool objectSetted = false;
        private bool hidded = false;
        private string filterBody = null;
        private string sortName = string.Empty;
        private ListSortDirection direction;
        private bool sortChapters = true;

        public FormLinkGridTree()
        {
            InitializeComponent();
            // The filter is loaded from FilterName and FilterBody, not by the tree itself.
            Tree.FilterAutoload = false;
            Tree.Changed += Tree_Changed;
            Tree.Filter = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
        }

        void Tree_Changed(object sender, EventArgs e)
        {
            this.OnChanged();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public LinkGridTree Tree
        {
            get { return Grid.Grid; }
        }

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible { get { return false; } }
        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize { get { return new Size(10000, 10000); } }
        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize { get { return new Size(250, 200); } }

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

        [DisplayName("Показывать строку автофильтра")]
        public bool AutoFilter
        {
            get { return Tree.AutoFilter; }
            set { Tree.AutoFilter = value; }
        }

        [Browsable(true)]
        [DisplayName("Разрешить редактирование")]
        public bool EnableEditing
        {
            get { return Tree.EnableEditing; }
            set { Tree.EnableEditing = value; }
        }

        public bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }

        [Browsable(true)]
        [DisplayName("Видимые команды")]
        public VisibleLinkCommandEnum VisibleCommands
        {
            get { return Grid.VisibleCommands; }
            set { Grid.VisibleCommands = value; }
        }

        [Browsable(true)]
        [DisplayName("Видимые разделы")]
        [Editor(typeof(Converters.FormLinkGridVisibleLinksEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string VisibleLinkTemplates
        {
            get { return Grid.VisibleLinkTemplates; }
            set { Grid.VisibleLinkTemplates = value; }
        }

        [Browsable(true)]
        [DisplayName("Показывать заголовки разделов")]
        public bool ShowLinkTemplates
        {
            get { return Grid.ShowLinkTemplates; }
            set { Grid.ShowLinkTemplates = value; }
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
        [DisplayName("Кеш. карточка")]
        public bool UseCachedObject
        {
            get { return Grid.UseCachedObject; }
            set { Grid.UseCachedObject = value; }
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

        [DisplayName("Сортировать по типам объектов")]
        [Category("Сортировка")]
        public bool SortChapters
        {
            get { return sortChapters; }
            set { sortChapters = value; }
        }

        [Browsable(true)]
        [DisplayName("Отображаемые поля")]
        [Editor(typeof(Converters.FormLinkGridTreeFilterEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterName
        {
            get { return Tree.FilterName; }
            set
            {
                Tree.FilterName = value;
                LoadFilter();
            }
        }

        [Browsable(false)]
        public string FilterBody
        {
            get { return filterBody; }
            set { filterBody = value; LoadFilter(); }
        }

        public bool Hidded
        {
            get { return hidded; }
            set { hidded = value; }
        }

        /// <summary>
        /// The current user's saved filter under FilterName comes first (at run time only), then
        /// FilterBody, then an empty filter.
        /// </summary>
        void LoadFilter()
        {
            if (string.IsNullOrEmpty(FilterName)) return;
            BaseObjectLinkColumnFilter filter = Activator.CreateInstance(Tree.FilterType) as BaseObjectLinkColumnFilter;
            BaseObjectLinkColumnFilter loaded = null;
            if (!DesignMode && User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName) != null)
                loaded = filter.GetObject(User.CurrentUser.GetProperty(FilterName)) as BaseObjectLinkColumnFilter;
            if (loaded == null && FilterBody != null)
            {
                try
                {
                    loaded = filter.GetObject(FilterBody) as BaseObjectLinkColumnFilter;
                }
                catch (Exception)
                {
                }
            }
            Tree.Filter = loaded ?? filter;
            Tree.UpdateTree();
        }

        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            objects = objs;
            objectSetted = true;
            if (objs != null && objs.Count > Index && Index != -1)
                obj = objs[Index];
            else
                obj = null;
            UpdateControls();
        }

        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index && index == Index)
            {
                objects[index] = obj;
                ((IDataFormElement)this).SetObjects(objects);
            }
        }

        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        /// <summary>
        /// Link edits go straight into the row through the tree, so there is nothing left to save.
        /// </summary>
        void IDataFormSaveable.Save()
        {
        }

        /// <summary>
        /// Does nothing until SetObjects has run.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted) return;
            if (!string.IsNullOrEmpty(SortName))
                Grid.Comparer = new ObjectsGridViewComparer(Direction, SortName, true) { SortChapters = SortChapters };
            else
                Grid.Comparer = null;
            if (Index >= 0)
                Grid.SetObject(obj as Row, null);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) UpdateControls();
        }

        public override void Refresh()
        {
            Tree.RefreshData();
            base.Refresh();
        }

        private void InitializeComponent()
        {
            this.Grid = new Calculation.Controls.IxsafenLinkDataControl();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Name = "Grid";
            this.Controls.Add(this.Grid);
            this.Name = "FormLinkGridTree";
            this.Size = new System.Drawing.Size(400, 250);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
