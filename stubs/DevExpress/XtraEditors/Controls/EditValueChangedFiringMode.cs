// Stands in for DevExpress.XtraEditors.Controls.EditValueChangedFiringMode: whether EditValueChanged fires on each change or after a pause.

namespace DevExpress.XtraEditors.Controls
{
    public enum EditValueChangedFiringMode
    {
        Default = 0,
        Buffered = 1
    }
}
