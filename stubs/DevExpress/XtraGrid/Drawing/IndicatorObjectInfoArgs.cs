// Stands in for DevExpress.XtraGrid.Drawing.IndicatorObjectInfoArgs: what the row indicator cell of a row shows.
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraGrid.Drawing
{
    public class IndicatorObjectInfoArgs : ObjectInfoArgs
    {
        public bool IsRowIndicator { get; set; } = true;

        public string DisplayText { get; set; } = string.Empty;

        public int ImageIndex { get; set; } = -1;
    }
}
