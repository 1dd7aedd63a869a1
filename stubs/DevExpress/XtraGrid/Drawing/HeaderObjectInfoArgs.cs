// Stands in for DevExpress.Utils.Drawing.HeaderObjectInfoArgs as the grid hands it out: a column header's caption, appearance and inner glyphs.
using System.Collections;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraGrid.Drawing
{
    public class HeaderObjectInfoArgs : ObjectInfoArgs
    {
        public string Caption { get; set; } = string.Empty;

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public ArrayList InnerElements { get; } = new ArrayList();
    }
}
