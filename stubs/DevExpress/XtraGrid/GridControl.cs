// Stands in for DevExpress.XtraGrid.GridControl: a DataGridView that its MainView fills from DataSource.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = -2147483648;
        public const int NewItemRowHandle = -2147483647;
        public const int AutoFilterRowHandle = -2147483646;

        private readonly DataGridView grid = new DataGridView();
        private BaseView mainView;
        private object dataSource;
        private string dataMember = string.Empty;
        private int initCount;

        public GridControl()
        {
            grid.Dock = DockStyle.Fill;
            grid.BackgroundColor = System.Drawing.SystemColors.Window;
            Controls.Add(grid);
        }

        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public bool UseEmbeddedNavigator { get; set; }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.GridControl = this;
                    value.LayoutChanged();
                }
            }
        }

        public BaseView DefaultView
        {
            get { return mainView; }
        }

        public BaseView FocusedView
        {
            get { return mainView; }
        }

        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                IBindingList old = ListBindingHelper.GetList(dataSource, dataMember) as IBindingList;
                if (old != null) old.ListChanged -= List_ListChanged;
                dataSource = value;
                IBindingList list = ListBindingHelper.GetList(dataSource, dataMember) as IBindingList;
                if (list != null) list.ListChanged += List_ListChanged;
                RefreshDataSource();
            }
        }

        public string DataMember
        {
            get { return dataMember; }
            set
            {
                dataMember = value ?? string.Empty;
                RefreshDataSource();
            }
        }

        internal DataGridView Grid
        {
            get { return grid; }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            RefreshDataSource();
        }

        public void BeginUpdate()
        {
            mainView?.BeginUpdate();
        }

        public void EndUpdate()
        {
            mainView?.EndUpdate();
        }

        public void ForceInitialize()
        {
            RefreshDataSource();
        }

        public void RefreshDataSource()
        {
            if (initCount == 0) mainView?.RefreshData();
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged) RefreshDataSource();
            else grid.Invalidate();
        }
    }
}
