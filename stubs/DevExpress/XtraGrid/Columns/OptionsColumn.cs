// Stands in for DevExpress.XtraGrid.Columns.OptionsColumn: whether a grid column can be edited, sorted or moved.
using DevExpress.Utils;
namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool ReadOnly { get; set; }

        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public bool AllowMove { get; set; } = true;

        public bool AllowSize { get; set; } = true;

        public bool ShowInCustomizationForm { get; set; } = true;

        public bool FixedWidth { get; set; }

        public DefaultBoolean Printable { get; set; } = DefaultBoolean.Default;

        public bool ShowCaption { get; set; } = true;

        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
    }
}
