// Stands in for DevExpress.XtraEditors.Controls.TextEditStyles: whether the text box of a button editor takes typing.
namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles
    {
        Standard,
        HideTextEditor,
        DisableTextEditor
    }
}
