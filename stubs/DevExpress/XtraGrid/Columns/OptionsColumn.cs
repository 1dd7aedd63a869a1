// Stands in for DevExpress.XtraGrid.Columns.OptionsColumn: whether a grid column can be edited, sorted or moved.
namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AllowSort { get; set; } = true;

        public bool AllowMove { get; set; } = true;

        public bool AllowSize { get; set; } = true;

        public bool ShowInCustomizationForm { get; set; } = true;
    }
}
