// Stands in for DevExpress.XtraGrid.Views.Base.ColumnViewOptionsClipboard: what a copy from the view puts on the clipboard.
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsClipboard
    {
        public DefaultBoolean CopyColumnHeaders { get; set; } = DefaultBoolean.Default;
    }
}
