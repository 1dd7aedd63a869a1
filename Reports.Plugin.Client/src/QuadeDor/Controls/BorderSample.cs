using System;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Controls
{
    public delegate void ToggleLineEventHandler(object sender, ToggleLineEventArgs e);

    public class ToggleLineEventArgs : EventArgs
    {
        public ToggleLineEventArgs(Border border, BorderLines line, bool toggle)
        {
            Border = border;
            Line = line;
            Toggle = toggle;
        }

        public Border Border { get; private set; }
        public BorderLines Line { get; private set; }
        public bool Toggle { get; private set; }
    }

    /// <summary>
    /// Shows a border on a sample square; a click near a side switches that line on or off.
    /// </summary>
    public class BorderSample : UserControl
    {
        private Border border = new Border();

        public event ToggleLineEventHandler ToggleLine;

        public BorderSample()
        {
            Size = new Size(120, 120);
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public Border Border
        {
            get { return border; }
            set { border = value; Invalidate(); }
        }

        private Rectangle Sample
        {
            get { return new Rectangle(20, 20, Width - 40, Height - 40); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = Sample;
            using (var p = new Pen(Color.LightGray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                e.Graphics.DrawRectangle(p, r);
            if (border != null)
                border.Draw(new PaintArgs(e.Graphics, null, PaintMode.Design, LayoutType.Borders), r);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Rectangle r = Sample;
            BorderLines line = BorderLines.None;
            if (Math.Abs(e.X - r.Left) < 10) line = BorderLines.Left;
            else if (Math.Abs(e.X - r.Right) < 10) line = BorderLines.Right;
            else if (Math.Abs(e.Y - r.Top) < 10) line = BorderLines.Top;
            else if (Math.Abs(e.Y - r.Bottom) < 10) line = BorderLines.Bottom;
            if (line == BorderLines.None || border == null) return;
            bool on = (border.Lines & line) == 0;
            if (ToggleLine != null) ToggleLine(this, new ToggleLineEventArgs(border, line, on));
            else border.Lines = on ? border.Lines | line : border.Lines & ~line;
            Invalidate();
        }
    }
}
