// Stands in for DevExpress.XtraEditors.Drawing.BaseEditPainter: paints an editor's display text into its bounds.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Drawing
{
    public class BaseEditPainter
    {
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            if (info == null || info.Graphics == null || info.ViewInfo == null) return;
            Font font = info.ViewInfo.Item != null ? info.ViewInfo.Item.Appearance.Font : Control.DefaultFont;
            TextRenderer.DrawText(info.Graphics, info.ViewInfo.DisplayText, font, info.ViewInfo.Bounds, SystemColors.WindowText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
