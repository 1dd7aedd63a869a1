// Stands in for DevExpress.XtraBars.Docking2010.ButtonProperties: the settings of a header button.
namespace DevExpress.XtraBars.Docking2010
{
    public class ButtonProperties
    {
        public ButtonStyle Style { get; set; }
    }
}
