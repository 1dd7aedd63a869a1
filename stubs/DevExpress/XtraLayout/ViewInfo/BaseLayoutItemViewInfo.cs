// Stands in for DevExpress.XtraLayout.ViewInfo.BaseLayoutItemViewInfo: the bounds a layout item was given.
using System.Drawing;

namespace DevExpress.XtraLayout.ViewInfo
{
    public class BaseLayoutItemViewInfo
    {
        public BaseLayoutItemViewInfo(BaseLayoutItem owner)
        {
            Owner = owner;
        }

        public BaseLayoutItem Owner { get; }

        public Rectangle BoundsRelativeToControl { get; set; }
    }
}
