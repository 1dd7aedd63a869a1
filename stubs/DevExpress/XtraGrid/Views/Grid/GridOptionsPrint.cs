// Stands in for DevExpress.XtraGrid.Views.Grid.GridOptionsPrint: what a printed grid view contains.

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsPrint
    {
        public bool PrintSelectedRowsOnly { get; set; }

        public bool AutoWidth { get; set; } = true;

        public bool UsePrintStyles { get; set; } = true;
    }
}
