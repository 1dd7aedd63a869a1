// Stands in for DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs: asks which tool tip to show at the mouse position of a control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition)
        {
            SelectedControl = control;
            SelectedObject = selectedObject;
            Info = info;
            ControlMousePosition = controlMousePosition;
        }

        public Control SelectedControl { get; }

        public object SelectedObject { get; }

        public ToolTipControlInfo Info { get; set; }

        public Point ControlMousePosition { get; }
    }
}
