// Stands in for DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo: the view info of a check box editor (the check glyph bounds).
using System.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class CheckEditViewInfo : BaseEditViewInfo
    {
        public CheckEditViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        public Rectangle CheckMarkRect
        {
            get { return new Rectangle(Bounds.X + 2, Bounds.Y + (Bounds.Height - 13) / 2, 13, 13); }
        }

        public AppearanceObject PaintAppearance { get; } = new AppearanceObject();
    }
}
