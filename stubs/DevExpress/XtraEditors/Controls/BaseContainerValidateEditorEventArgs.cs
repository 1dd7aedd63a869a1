// Stands in for DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs: the value an in-place editor is about to hand to its cell, with the verdict of the handler.
using System;

namespace DevExpress.XtraEditors.Controls
{
    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public bool Valid { get; set; } = true;

        public string ErrorText { get; set; }
    }
}
