// Stands in for DevExpress.Skins.SkinColor: the colours of a skin element.
using System.Drawing;

namespace DevExpress.Skins
{
    public class SkinColor
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }
}
