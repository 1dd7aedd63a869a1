// Stands in for DevExpress.LookAndFeel.SkinLookAndFeelPainters: the painters of a look and feel; the group panel fills its bounds with the control colour and frames them.
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.LookAndFeel
{
    public class SkinLookAndFeelPainters
    {
        public SkinLookAndFeelPainters(UserLookAndFeel lookAndFeel)
        {
            GroupPanel = new GroupPanelPainter();
        }

        public ObjectPainter GroupPanel { get; private set; }

        private class GroupPanelPainter : ObjectPainter
        {
            public override void DrawObject(ObjectInfoArgs e)
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
            }
        }
    }
}
