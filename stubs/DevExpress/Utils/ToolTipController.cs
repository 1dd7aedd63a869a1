// Stands in for DevExpress.Utils.ToolTipController: shows, over the controls it serves, the tool tip its GetActiveObjectInfo handlers give for the mouse position.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class ToolTipController : Component
    {
        private static ToolTipController defaultController;
        private readonly ToolTip toolTip = new ToolTip();
        private readonly List<Control> controls = new List<Control>();
        private object shownObject;

        public ToolTipController()
        {
        }

        public ToolTipController(IContainer container)
            : this()
        {
            if (container != null) container.Add(this);
        }

        public static ToolTipController DefaultController
        {
            get { return defaultController ?? (defaultController = new ToolTipController()); }
        }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        public int InitialDelay
        {
            get { return toolTip.InitialDelay; }
            set { toolTip.InitialDelay = value; }
        }

        public int AutoPopDelay
        {
            get { return toolTip.AutoPopDelay; }
            set { toolTip.AutoPopDelay = value; }
        }

        public void SetToolTip(Control control, string text)
        {
            toolTip.SetToolTip(control, text);
        }

        public void HideHint()
        {
            foreach (Control c in controls) toolTip.Hide(c);
            shownObject = null;
        }

        // Starts serving a control: on each mouse move the handlers are asked for the object and text under the mouse.
        internal void Attach(Control control)
        {
            if (control == null || controls.Contains(control)) return;
            controls.Add(control);
            control.MouseMove += Control_MouseMove;
            control.MouseLeave += Control_MouseLeave;
        }

        internal void Detach(Control control)
        {
            if (control == null || !controls.Remove(control)) return;
            control.MouseMove -= Control_MouseMove;
            control.MouseLeave -= Control_MouseLeave;
            toolTip.Hide(control);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            ToolTipControllerGetActiveObjectInfoEventArgs args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, null, e.Location);
            GetActiveObjectInfo?.Invoke(this, args);
            ToolTipControlInfo info = args.Info;
            if (info == null || string.IsNullOrEmpty(info.Text))
            {
                if (shownObject != null) toolTip.Hide(control);
                shownObject = null;
                return;
            }
            if (Equals(info.Object, shownObject)) return;
            shownObject = info.Object;
            toolTip.ToolTipTitle = info.Title ?? string.Empty;
            toolTip.Show(info.Text, control, e.X + 12, e.Y + 18, toolTip.AutoPopDelay);
        }

        private void Control_MouseLeave(object sender, System.EventArgs e)
        {
            toolTip.Hide((Control)sender);
            shownObject = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Control c in controls.ToArray()) Detach(c);
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
