// Stands in for DevExpress.XtraBars.BarOptions: layout options of a bar.
namespace DevExpress.XtraBars
{
    public class BarOptions
    {
        public bool UseWholeRow { get; set; }

        public bool AllowQuickCustomization { get; set; } = true;

        public bool DrawDragBorder { get; set; } = true;

        public bool DisableCustomization { get; set; }

        public bool MultiLine { get; set; }
    }
}
