// Stands in for DevExpress.XtraGrid.Views.Grid.GridOptionsCustomization: what the user may change in a grid view.

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsCustomization
    {
        public bool AllowSort { get; set; } = true;

        public bool AllowFilter { get; set; } = true;

        public bool AllowGroup { get; set; } = true;

        public bool AllowColumnMoving { get; set; } = true;
    }
}
