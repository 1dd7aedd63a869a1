// Stand-in for the KpImageViewer control: shows an image whole, scaled down to fit and centred,
// never scaled up beyond its own size.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    public class KpImageViewer : UserControl
    {
        private Image image;

        public KpImageViewer()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Where the image is drawn in the client area.
        /// </summary>
        private Rectangle GetImageBounds()
        {
            Rectangle client = ClientRectangle;
            if (image == null || image.Width == 0 || image.Height == 0)
                return Rectangle.Empty;
            float scale = Math.Min(1f, Math.Min((float)client.Width / image.Width, (float)client.Height / image.Height));
            int w = (int)(image.Width * scale);
            int h = (int)(image.Height * scale);
            return new Rectangle(client.X + (client.Width - w) / 2, client.Y + (client.Height - h) / 2, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
                e.Graphics.DrawImage(image, GetImageBounds());
        }
    }
}
