// Stands in for DevExpress.XtraBars.Docking2010.ButtonStyle: a header button that is pressed once or stays checked.
namespace DevExpress.XtraBars.Docking2010
{
    public enum ButtonStyle
    {
        PushButton,
        CheckButton
    }
}
