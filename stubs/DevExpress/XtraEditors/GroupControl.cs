// Stands in for DevExpress.XtraEditors.GroupControl: a PanelControl with a caption bar (text and image) along its top.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class GroupControl : PanelControl
    {
        private bool showCaption = true;
        private Image captionImage;

        public GroupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            UpdatePadding();
        }

        public bool ShowCaption
        {
            get { return showCaption; }
            set { showCaption = value; UpdatePadding(); Invalidate(); }
        }

        public Image CaptionImage
        {
            get { return captionImage; }
            set { captionImage = value; UpdatePadding(); Invalidate(); }
        }

        public Padding CaptionImagePadding { get; set; }

        public Locations CaptionLocation { get; set; } = Locations.Top;

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        // The caption bar in client coordinates.
        public Rectangle GetCaptionBounds()
        {
            return showCaption ? new Rectangle(0, 0, ClientSize.Width, CaptionHeight) : Rectangle.Empty;
        }

        private int CaptionHeight
        {
            get
            {
                int h = Font.Height + 6;
                if (captionImage != null) h = System.Math.Max(h, captionImage.Height + CaptionImagePadding.Vertical + 4);
                return h;
            }
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            UpdatePadding();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showCaption) return;
            Rectangle r = GetCaptionBounds();
            e.Graphics.FillRectangle(SystemBrushes.ControlLight, r);
            int x = 4;
            if (captionImage != null)
            {
                x += CaptionImagePadding.Left;
                e.Graphics.DrawImage(captionImage, x, (r.Height - captionImage.Height) / 2);
                x += captionImage.Width + CaptionImagePadding.Right + 4;
            }
            Font font = Appearance.Font ?? Font;
            TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(x, 0, r.Width - x, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void UpdatePadding()
        {
            Padding = new Padding(Padding.Left, showCaption ? CaptionHeight : 0, Padding.Right, Padding.Bottom);
        }
    }
}
