using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Splitter with a grip in its middle: a click on the grip hides ControlToHide (the splitter
    /// moves to the edge) and the next click shows it again, sliding if UseAnimations is on.
    /// </summary>
    public class IxsafenSplitter : Splitter
    {
        private const int GripLength = 115;
        private readonly Timer timer = new Timer();
        private Control controlToHide;
        private bool collapsed;
        private int savedSize;
        private bool hot;

        public IxsafenSplitter()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            AnimationDelay = 20;
            AnimationStep = 20;
            timer.Tick += Timer_Tick;
        }

        public Control ControlToHide
        {
            get { return controlToHide; }
            set { controlToHide = value; }
        }

        public bool UseAnimations { get; set; }

        /// <summary>
        /// Milliseconds between two animation steps.
        /// </summary>
        public int AnimationDelay { get; set; }

        /// <summary>
        /// Pixels ControlToHide shrinks or grows by in one animation step.
        /// </summary>
        public int AnimationStep { get; set; }

        /// <summary>
        /// The form grows and shrinks with ControlToHide instead of its other controls.
        /// </summary>
        public bool ExpandParentForm { get; set; }

        public Border3DStyle BorderStyle3D { get; set; } = Border3DStyle.Flat;

        public VisualStyles VisualStyle { get; set; }

        private bool Horizontal
        {
            get { return Dock == DockStyle.Top || Dock == DockStyle.Bottom; }
        }

        private int HiddenSize
        {
            get { return Horizontal ? controlToHide.Height : controlToHide.Width; }
            set
            {
                if (Horizontal) controlToHide.Height = value;
                else controlToHide.Width = value;
            }
        }

        private Rectangle GripBounds
        {
            get
            {
                return Horizontal
                    ? new Rectangle((Width - GripLength) / 2, 0, GripLength, Height)
                    : new Rectangle(0, (Height - GripLength) / 2, Width, GripLength);
            }
        }

        // Hides ControlToHide if it is shown, shows it if it is hidden.
        private void ToggleState()
        {
            if (controlToHide == null || timer.Enabled) return;
            collapsed = !collapsed;
            if (collapsed)
            {
                savedSize = HiddenSize;
                if (UseAnimations) timer.Start();
                else
                {
                    ResizeForm(-savedSize);
                    controlToHide.Visible = false;
                }
            }
            else
            {
                if (UseAnimations)
                {
                    HiddenSize = 0;
                    controlToHide.Visible = true;
                    timer.Start();
                }
                else
                {
                    controlToHide.Visible = true;
                    ResizeForm(savedSize);
                }
            }
            Invalidate();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Interval = Math.Max(1, AnimationDelay);
            int step = Math.Max(1, AnimationStep);
            if (collapsed)
            {
                int size = Math.Max(0, HiddenSize - step);
                ResizeForm(size - HiddenSize);
                HiddenSize = size;
                if (size == 0)
                {
                    timer.Stop();
                    controlToHide.Visible = false;
                    HiddenSize = savedSize;
                }
            }
            else
            {
                int size = Math.Min(savedSize, HiddenSize + step);
                ResizeForm(size - HiddenSize);
                HiddenSize = size;
                if (size == savedSize) timer.Stop();
            }
        }

        private void ResizeForm(int delta)
        {
            Form form = FindForm();
            if (!ExpandParentForm || form == null) return;
            if (Horizontal) form.Height += delta;
            else form.Width += delta;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (controlToHide != null && GripBounds.Contains(e.Location))
                return;
            if (!collapsed) base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (GripBounds.Contains(PointToClient(MousePosition))) ToggleState();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool inGrip = controlToHide != null && GripBounds.Contains(e.Location);
            Cursor = inGrip || collapsed ? Cursors.Hand : Horizontal ? Cursors.HSplit : Cursors.VSplit;
            if (inGrip != hot)
            {
                hot = inGrip;
                Invalidate();
            }
            if (!collapsed) base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hot = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            ControlPaint.DrawBorder3D(g, ClientRectangle, BorderStyle3D);
            if (controlToHide == null) return;
            Rectangle grip = GripBounds;
            if (hot) g.FillRectangle(SystemBrushes.ControlLight, grip);
            if (VisualStyle == VisualStyles.Mozilla)
            {
                for (int i = 12; i < GripLength - 12; i += 3)
                {
                    Point p = Horizontal ? new Point(grip.X + i, grip.Y + grip.Height / 2 - 1) : new Point(grip.X + grip.Width / 2 - 1, grip.Y + i);
                    g.FillRectangle(SystemBrushes.ControlDarkDark, p.X, p.Y, 2, 2);
                }
            }
            else
            {
                Rectangle r = Horizontal ? new Rectangle(grip.X + 12, grip.Y + grip.Height / 2 - 2, GripLength - 24, 4) : new Rectangle(grip.X + grip.Width / 2 - 2, grip.Y + 12, 4, GripLength - 24);
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.Raised);
            }
            DrawArrow(g, Horizontal ? new Point(grip.X + 5, grip.Y + grip.Height / 2) : new Point(grip.X + grip.Width / 2, grip.Y + 5));
            DrawArrow(g, Horizontal ? new Point(grip.Right - 5, grip.Y + grip.Height / 2) : new Point(grip.X + grip.Width / 2, grip.Bottom - 5));
        }

        // A small triangle that points to the side ControlToHide goes to (or comes from).
        private void DrawArrow(Graphics g, Point c)
        {
            bool towardHidden = !collapsed;
            Point[] p;
            switch (Dock)
            {
                case DockStyle.Left: p = towardHidden ? new[] { new Point(c.X + 2, c.Y - 3), new Point(c.X + 2, c.Y + 3), new Point(c.X - 1, c.Y) } : new[] { new Point(c.X - 1, c.Y - 3), new Point(c.X - 1, c.Y + 3), new Point(c.X + 2, c.Y) }; break;
                case DockStyle.Right: p = towardHidden ? new[] { new Point(c.X - 1, c.Y - 3), new Point(c.X - 1, c.Y + 3), new Point(c.X + 2, c.Y) } : new[] { new Point(c.X + 2, c.Y - 3), new Point(c.X + 2, c.Y + 3), new Point(c.X - 1, c.Y) }; break;
                case DockStyle.Top: p = towardHidden ? new[] { new Point(c.X - 3, c.Y + 2), new Point(c.X + 3, c.Y + 2), new Point(c.X, c.Y - 1) } : new[] { new Point(c.X - 3, c.Y - 1), new Point(c.X + 3, c.Y - 1), new Point(c.X, c.Y + 2) }; break;
                default: p = towardHidden ? new[] { new Point(c.X - 3, c.Y - 1), new Point(c.X + 3, c.Y - 1), new Point(c.X, c.Y + 2) } : new[] { new Point(c.X - 3, c.Y + 2), new Point(c.X + 3, c.Y + 2), new Point(c.X, c.Y - 1) }; break;
            }
            g.FillPolygon(SystemBrushes.ControlDarkDark, p);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
