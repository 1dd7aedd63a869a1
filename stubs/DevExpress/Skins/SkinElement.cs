// Stands in for DevExpress.Skins.SkinElement: one named part of a skin with its colours.
namespace DevExpress.Skins
{
    public class SkinElement
    {
        public SkinElement(string name, SkinColor color)
        {
            Name = name;
            Color = color;
        }

        public string Name { get; }

        public SkinColor Color { get; }
    }
}
