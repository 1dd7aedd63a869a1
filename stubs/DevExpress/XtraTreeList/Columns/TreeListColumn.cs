// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumn: a column of a tree list; the visible columns make up a node's text.
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private string caption;
        private bool visible;
        private int visibleIndex = -1;

        public TreeList TreeList { get; internal set; }

        public string Name { get; set; }

        public string FieldName { get; set; } = string.Empty;

        public object Tag { get; set; }

        private int width = 75;

        public int Width
        {
            get { return width; }
            set
            {
                if (width == value) return;
                width = value;
                TreeList?.OnColumnWidthChanged(this);
            }
        }

        public RepositoryItem ColumnEdit { get; set; }

        public FormatInfo Format { get; } = new FormatInfo();

        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public int AbsoluteIndex
        {
            get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); }
        }

        public string Caption
        {
            get { return string.IsNullOrEmpty(caption) ? FieldName : caption; }
            set { caption = value; TreeList?.RefreshNodeTexts(); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (!value) visibleIndex = -1;
                else if (visibleIndex < 0 && TreeList != null) visibleIndex = TreeList.Columns.VisibleCount();
                TreeList?.RefreshNodeTexts();
            }
        }

        public int VisibleIndex
        {
            get { return visible ? visibleIndex : -1; }
            set
            {
                visibleIndex = value;
                visible = value >= 0;
                TreeList?.OnColumnPositionChanged(this);
            }
        }

        public void BestFit()
        {
        }

        public override string ToString()
        {
            return Caption;
        }

        public FixedStyle Fixed { get; set; }

        public System.Windows.Forms.SortOrder SortOrder { get; set; }

        public TreeListOptionsColumnFilter OptionsFilter { get; } = new TreeListOptionsColumnFilter();

        public Data.UnboundColumnType UnboundType { get; set; }

        public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }

        public int MinWidth { get; set; } = 20;

        public DevExpress.XtraGrid.ColumnFilterMode FilterMode { get; set; }

        public TreeListBand ParentBand { get; internal set; }
    }
}
