// Stands in for DevExpress.XtraTab.Buttons.CustomHeaderButton: a button shown in the header of a tab control.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraTab.Buttons
{
    public class CustomHeaderButton : EditorButton
    {
        public CustomHeaderButton(ButtonPredefines kind) : base(kind)
        {
        }
    }
}
