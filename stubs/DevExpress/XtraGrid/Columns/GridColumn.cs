// Stands in for DevExpress.XtraGrid.Columns.GridColumn: a grid column bound to a field of the rows (or unbound, filled by an event).
using System;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private string caption;
        private bool visible;
        private int visibleIndex = -1;
        private int width = 75;
        private ColumnSortOrder sortOrder = ColumnSortOrder.None;

        public ColumnView View { get; internal set; }

        public string Name { get; set; }

        public string FieldName { get; set; } = string.Empty;

        public object Tag { get; set; }

        public UnboundColumnType UnboundType { get; set; } = UnboundColumnType.Bound;

        public RepositoryItem ColumnEdit { get; set; }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public int AbsoluteIndex
        {
            get { return View == null ? -1 : View.Columns.IndexOf(this); }
        }

        public string Caption
        {
            get { return string.IsNullOrEmpty(caption) ? FieldName : caption; }
            set { caption = value; Changed(); }
        }

        public string GetCaption()
        {
            return Caption;
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (!value) visibleIndex = -1;
                else if (visibleIndex < 0 && View != null) visibleIndex = View.VisibleColumnCount();
                Changed();
            }
        }

        public int VisibleIndex
        {
            get { return visible ? visibleIndex : -1; }
            set
            {
                visibleIndex = value;
                visible = value >= 0;
                Changed();
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        public ColumnSortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; Changed(); }
        }

        public void BestFit()
        {
            View?.BestFitColumn(this);
        }

        private void Changed()
        {
            View?.OnColumnChanged(this);
        }

        public override string ToString()
        {
            return Caption;
        }

        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        public FixedStyle Fixed { get; set; }

        public ColumnFilterMode FilterMode { get; set; }

        public int GroupIndex { get; set; } = -1;

        public int MinWidth { get; set; }

        public ColumnSortMode SortMode { get; set; }

        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();

        // Takes the width the user dragged the column to, without rebuilding the view.
        internal void SetWidthFromGrid(int value)
        {
            width = value;
        }
    }
}
