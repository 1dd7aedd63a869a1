// Stands in for DevExpress.Skins.SkinColors: named colours of a skin, taken from the Windows system colours of that name.
using System.Drawing;
using System.Reflection;

namespace DevExpress.Skins
{
    public class SkinColors
    {
        public Color this[string name]
        {
            get
            {
                PropertyInfo p = typeof(SystemColors).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
                if (p != null) return (Color)p.GetValue(null, null);
                return Color.FromName(name);
            }
        }
    }
}
