// Stands in for DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode: when group footers are shown.

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GroupFooterShowMode
    {
        Hidden = 0,
        VisibleIfExpanded = 1,
        VisibleAlways = 2
    }
}
