// Stands in for DevExpress.XtraBars.BarLinkUserDefines: which settings a link holds itself instead of taking them from its item.
using System;

namespace DevExpress.XtraBars
{
    [Flags]
    public enum BarLinkUserDefines
    {
        None = 0,
        Caption = 1,
        PaintStyle = 2,
        Glyph = 4
    }
}
