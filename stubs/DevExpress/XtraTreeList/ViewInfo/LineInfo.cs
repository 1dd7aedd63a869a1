// Stands in for DevExpress.XtraTreeList.ViewInfo.LineInfo: a grid line of a row, named by its appearance.
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class LineInfo
    {
        public LineInfo(Rectangle rect, AppearanceObject appearance)
        {
            Rect = rect;
            Appearance = appearance;
        }

        public Rectangle Rect { get; }

        public AppearanceObject Appearance { get; }
    }
}
