// Stands in for the view options of a DevExpress.XtraLayout.LayoutControl.
namespace DevExpress.XtraLayout
{
    public class OptionsView
    {
        public bool EnableTransparentBackColor { get; set; }

        public bool UseDefaultDragAndDropRendering { get; set; } = true;
    }
}
