// Stands in for DevExpress.XtraGrid.GridControl: a DataGridView that its MainView fills from DataSource.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public class GridControl : EditorContainer, ITableSource, IPrintable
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
            grid.KeyDown += (s, e) => ProcessGridKeys(e, false);
            Controls.Add(grid);
        }

        // Mono's DataGridView drops its current cell when its binding context changes (the grid moved to another parent);
        // the real grid keeps its focused row and selection then.
        internal bool Rebinding { get; private set; }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            Rebinding = true;
            try
            {
                base.OnBindingContextChanged(e);
            }
            finally
            {
                Rebinding = false;
            }
        }

        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();

        // The views on screen: the stand-in shows the main view only.
        public ViewRepositoryCollection Views
        {
            get
            {
                ViewRepositoryCollection views = new ViewRepositoryCollection();
                if (mainView != null) views.Add(mainView);
                return views;
            }
        }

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

        public override void BeginInit()
        {
            base.BeginInit();
            initCount++;
        }

        public override void EndInit()
        {
            base.EndInit();
            if (initCount > 0) initCount--;
            RefreshDataSource();
        }

        public virtual bool IsLoading
        {
            get { return initCount > 0; }
        }

        public virtual void BeginUpdate()
        {
            mainView?.BeginUpdate();
        }

        public virtual void EndUpdate()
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

        // The keys pressed in the grid; the main view handles them (onlyEvent: only its KeyDown event is raised).
        protected virtual bool ProcessGridKeys(KeyEventArgs e, bool onlyEvent)
        {
            OnKeyDown(e);
            return e.Handled;
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged) RefreshDataSource();
            else grid.Invalidate();
        }

        public GridLevelTree LevelTree { get; } = new GridLevelTree();

        // The view shown at a point of the control: the main view (detail views are not shown).
        public BaseView GetViewAt(Point pt)
        {
            return ClientRectangle.Contains(pt) ? mainView : null;
        }

        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options)
        {
            TableExporter.ExportToXlsx(this, filePath, options);
        }
    
        string[] ITableSource.GetColumnCaptions()
        {
            return (mainView as ColumnView)?.GetPrintColumns().Select(c => c.GetCaption()).ToArray() ?? new string[0];
        }

        string[] ITableSource.GetColumnFieldNames()
        {
            return (mainView as ColumnView)?.GetPrintColumns().Select(c => c.FieldName).ToArray() ?? new string[0];
        }

        // The shown rows of the main view (only the selected ones when its print options say so).
        IEnumerable<KeyValuePair<int, object[]>> ITableSource.GetRows(bool asText)
        {
            ColumnView view = mainView as ColumnView;
            if (view == null) yield break;
            List<GridColumn> columns = view.GetPrintColumns();
            GridView grid = view as GridView;
            IEnumerable<int> handles = grid != null && grid.OptionsPrint.PrintSelectedRowsOnly ? view.GetSelectedRows() : Enumerable.Range(0, view.DataRowCount).Where(h => view.GetVisibleIndex(h) >= 0);
            IsPrinting = true;
            try
            {
                foreach (int handle in handles)
                    yield return new KeyValuePair<int, object[]>(handle, columns.Select(c => asText ? view.GetRowCellDisplayText(handle, c) : view.GetRowCellValue(handle, c)).ToArray());
            }
            finally { IsPrinting = false; }
        }
}
}
