/*
 * Owner-draws a list box so that each row shows its item's ToString text inside a gray one-pixel
 * frame, centered vertically and indented five pixels from the left edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database.Service;
using System.Drawing.Design;



namespace Calculation.Controls
{
	/// <summary>
	/// Класс, который представляет ListBox для хранения списка свойств
	/// </summary>
    class PropsListBox: ListBox
    {
        public PropsListBox()
        {
            DrawMode = DrawMode.OwnerDrawVariable;
        }
            
        protected override void OnDrawItem( DrawItemEventArgs e )
        {
            // Index -1 means there is no item to paint, so nothing is drawn.
            if( e.Index == -1 ) return;

            e.DrawBackground();
            Rectangle rc = e.Bounds;
            rc.Width = rc.Width - 1;
            e.Graphics.DrawRectangle( Pens.Gray, rc );
            e.DrawFocusRectangle();

            const int leftShift = 5;
            // Centers the text in the row: for a 20-pixel row and a 13-pixel font, top is
            // Bounds.Top + 3.
            int top = e.Bounds.Top + ( e.Bounds.Bottom - e.Bounds.Top - Font.Height) / 2;

            if (Items.Count >= (e.Index + 1))
                using (SolidBrush brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Items[e.Index].ToString(), Font,
                        brush, new Point(leftShift, top));
            base.OnDrawItem(e);
        }
    }  
}
