using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Reports every mouse button press in the application's windows, whichever control gets
    /// it; used to close drop-downs when the user clicks elsewhere.
    /// </summary>
    public static class HookManager
    {
        private static MouseEventHandler mouseDown;
        private static MouseFilter filter;

        /// <summary>
        /// Raised with the screen position of the pointer.
        /// </summary>
        public static event MouseEventHandler MouseDown
        {
            add
            {
                if (filter == null)
                {
                    filter = new MouseFilter();
                    Application.AddMessageFilter(filter);
                }
                mouseDown += value;
            }
            remove
            {
                mouseDown -= value;
                if (mouseDown == null && filter != null)
                {
                    Application.RemoveMessageFilter(filter);
                    filter = null;
                }
            }
        }

        private class MouseFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                MouseButtons button;
                switch (m.Msg)
                {
                    case 0x0201: case 0x00A1: button = MouseButtons.Left; break;
                    case 0x0204: case 0x00A4: button = MouseButtons.Right; break;
                    case 0x0207: case 0x00A7: button = MouseButtons.Middle; break;
                    default: return false;
                }
                System.Drawing.Point p = Control.MousePosition;
                mouseDown?.Invoke(null, new MouseEventArgs(button, 1, p.X, p.Y, 0));
                return false;
            }
        }
    }
}
