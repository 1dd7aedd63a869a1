// Stands in for DevExpress.XtraGrid.Views.Grid.GridOptionsView: display options of a grid view.
namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public bool ColumnAutoWidth { get; set; } = true;

        public bool ShowAutoFilterRow { get; set; }

        public bool ShowColumnHeaders { get; set; } = true;

        public bool ShowGroupedColumns { get; set; }

        public bool ShowFooter { get; set; }

        public GroupFooterShowMode GroupFooterShowMode { get; set; } = GroupFooterShowMode.VisibleIfExpanded;
    }
}
