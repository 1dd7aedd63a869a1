// Stands in for DevExpress.XtraBars.BarItemLink: one appearance of a bar item in a bar, sub-item or popup menu.
namespace DevExpress.XtraBars
{
    public class BarItemLink
    {
        private bool beginGroup;
        private bool visible = true;
        private string userCaption;
        private System.Drawing.Image userGlyph;
        private BarItemPaintStyle userPaintStyle = BarItemPaintStyle.Standard;

        internal BarItemLink(BarItem item, BarItemLinkCollection links)
        {
            Item = item;
            Links = links;
        }

        public BarItem Item { get; }

        public BarItemLinkCollection Links { get; }

        public BarLinkUserDefines UserDefine { get; set; }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set { if (beginGroup == value) return; beginGroup = value; Links.OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { if (visible == value) return; visible = value; Links.OnChanged(); }
        }

        public string UserCaption
        {
            get { return userCaption; }
            set { userCaption = value; Links.OnChanged(); }
        }

        public BarItemPaintStyle UserPaintStyle
        {
            get { return userPaintStyle; }
            set { userPaintStyle = value; Links.OnChanged(); }
        }

        public System.Drawing.Image UserGlyph
        {
            get { return userGlyph; }
            set { userGlyph = value; Links.OnChanged(); }
        }

        // The image shown: the link's own when Glyph is among its user defines.
        public System.Drawing.Image Glyph
        {
            get { return (UserDefine & BarLinkUserDefines.Glyph) != 0 && userGlyph != null ? userGlyph : Item.Glyph; }
        }

        public string Caption
        {
            get { return (UserDefine & BarLinkUserDefines.Caption) != 0 && userCaption != null ? userCaption : Item.Caption; }
        }

        public BarItemPaintStyle PaintStyle
        {
            get { return userPaintStyle != BarItemPaintStyle.Standard ? userPaintStyle : Item.PaintStyle; }
        }
    }
}
