/*
 * Form view kinds: None is zero, followed by Card and RowDialog.
 */
namespace Calculation.Controls.FormsDesigner.Controls
{
    public enum ViewType
    {
        None = 0,
        Card,
        RowDialog
    }
}
