// Stands in for DevExpress.XtraBars.BarButtonStyle: a plain, check or drop-down bar button.
namespace DevExpress.XtraBars
{
    public enum BarButtonStyle
    {
        Default,
        Check,
        DropDown,
        CheckDropDown
    }
}
