// Stands in for DevExpress.XtraBars.BarItemPaintStyle: whether a bar item shows its caption, its glyph or both.
namespace DevExpress.XtraBars
{
    public enum BarItemPaintStyle
    {
        Standard,
        Caption,
        CaptionInMenu,
        CaptionGlyph
    }
}
