// Stands in for DevExpress.XtraEditors.ButtonsPanelControl.BaseButtonEventArgs: the header button an event is about.
using System;

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(ButtonControl button)
        {
            Button = button;
        }

        public ButtonControl Button { get; }
    }
}
