/*
 * List box that draws each item itself: a gray outline, the focus rectangle, and the item text in
 * the control's font and colour.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Calculation.Controls
{
    class LinksListBox : ListBox
    {
        public LinksListBox()
            : base()
        {
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index == -1) return;
            e.DrawBackground();

            Rectangle rect = e.Bounds;
            rect.Width--;
            e.Graphics.DrawRectangle(Pens.Gray, rect);

            e.DrawFocusRectangle();

            int x = 5;
            // Centres the text vertically: bounds from 20 to 40 with a 13-pixel font give y = 20 +
            // (20 - 13) / 2 = 23.
            int y = e.Bounds.Top + (e.Bounds.Bottom - e.Bounds.Top - this.Font.Height) / 2;


            if (this.Items.Count >= e.Index + 1)
                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                    e.Graphics.DrawString(this.Items[e.Index].ToString(), this.Font, brush, new Point(x, y));

            base.OnDrawItem(e);
        }
    }
}
