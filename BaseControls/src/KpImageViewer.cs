using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Picture viewer: shows Image fitted into the control; the mouse wheel zooms, dragging with
    /// the left button moves the picture, a double click fits it again.
    /// </summary>
    public class KpImageViewer : UserControl
    {
        private Image image;
        private float zoom = 1f;
        private PointF origin;
        private Point dragStart;
        private bool fit = true;

        public KpImageViewer()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.AppWorkspace;
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                fit = true;
                Invalidate();
            }
        }

        private void FitImage()
        {
            if (image == null || image.Width == 0 || image.Height == 0) return;
            zoom = Math.Min(1f, Math.Min((float)ClientSize.Width / image.Width, (float)ClientSize.Height / image.Height));
            origin = new PointF((ClientSize.Width - image.Width * zoom) / 2, (ClientSize.Height - image.Height * zoom) / 2);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image == null) return;
            if (fit) FitImage();
            e.Graphics.InterpolationMode = zoom < 1 ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(image, origin.X, origin.Y, image.Width * zoom, image.Height * zoom);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (image == null) return;
            float factor = e.Delta > 0 ? 1.25f : 0.8f;
            float newZoom = Math.Max(0.05f, Math.Min(20f, zoom * factor));
            // The point under the pointer stays where it is.
            origin = new PointF(e.X - (e.X - origin.X) * newZoom / zoom, e.Y - (e.Y - origin.Y) * newZoom / zoom);
            zoom = newZoom;
            fit = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left || image == null) return;
            origin = new PointF(origin.X + e.X - dragStart.X, origin.Y + e.Y - dragStart.Y);
            dragStart = e.Location;
            fit = false;
            Invalidate();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            fit = true;
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }
}
