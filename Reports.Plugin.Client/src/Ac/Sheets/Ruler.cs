using System.Drawing;
using System.Windows.Forms;

namespace Ac.Sheets
{
    /// <summary>
    /// A ruler beside the designer's sheet: a tick every millimetre at 96 dpi, longer ones every 5 and 10, numbered in centimetres.
    /// </summary>
    public class Ruler : Control
    {
        public bool Vertical { get; set; }

        public Ruler()
        {
            DoubleBuffered = true;
            BackColor = SystemColors.Control;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int length = Vertical ? Height : Width;
            int thickness = Vertical ? Width : Height;
            for (int mm = 0; ; mm++)
            {
                int pos = (int)(mm * 96 / 25.4f);
                if (pos > length) break;
                int tick = mm % 10 == 0 ? thickness / 2 : mm % 5 == 0 ? thickness / 3 : thickness / 5;
                if (Vertical) e.Graphics.DrawLine(Pens.Black, thickness - tick, pos, thickness, pos);
                else e.Graphics.DrawLine(Pens.Black, pos, thickness - tick, pos, thickness);
                if (mm % 10 == 0 && mm > 0)
                    e.Graphics.DrawString((mm / 10).ToString(), Font, Brushes.Black, Vertical ? 0 : pos + 1, Vertical ? pos + 1 : 0);
            }
        }
    }
}
