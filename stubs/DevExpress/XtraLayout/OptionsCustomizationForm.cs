// Stands in for the customization form options of a DevExpress.XtraLayout.LayoutControl (kept, the form itself is not offered).
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }
}
