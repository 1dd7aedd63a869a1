// Stands in for DevExpress.XtraEditors.ViewInfo.IHeightAdaptable: a view info that tells the height it needs for a width.
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraEditors.ViewInfo
{
    public interface IHeightAdaptable
    {
        int CalcHeight(GraphicsCache cache, int width);
    }
}
