// Stands in for DevExpress.Skins.Skin: the plain system-colour skin every look and feel paints with here.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Skins
{
    public class Skin
    {
        private readonly Dictionary<string, SkinElement> elements = new Dictionary<string, SkinElement>();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public SkinColors Colors { get; } = new SkinColors();

        public SkinElement this[string elementName]
        {
            get
            {
                SkinElement element;
                if (!elements.TryGetValue(elementName, out element))
                {
                    SkinColor color = elementName == CommonSkins.SkinSelection
                        ? new SkinColor { BackColor = SystemColors.Highlight, ForeColor = SystemColors.HighlightText }
                        : new SkinColor { BackColor = SystemColors.Control, ForeColor = SystemColors.ControlText };
                    element = new SkinElement(elementName, color);
                    elements[elementName] = element;
                }
                return element;
            }
        }
    }
}
