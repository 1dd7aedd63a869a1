// Stands in for DevExpress.Utils.MouseEventExtArgs: mouse event data a handler may mark handled.
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class MouseEventExtArgs : DXMouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }
    }
}
