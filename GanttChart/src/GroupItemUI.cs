/*
 * Draws a GroupItem as one rectangle split into equal horizontal stripes, one per element, each
 * spanning that element's own horizontal extent. It writes the caption over the stripes, draws
 * each element's connector lines through ElementUI.DrawLine, and outlines the group when the group
 * or any of its elements is selected. Setting a preview rectangle on the group passes its
 * horizontal position and width to every element while keeping each element's vertical position.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace GanttChart
{
    public class GroupItemUI:BaseUI
    {
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                base.Selected = value;
            }
        }

        /// <summary>
        /// Returns the first element, in list order, whose view is selected, or null when none is.
        /// </summary>
        Element SelectedElement
        {
            get
            { 
                GroupItem gi = Item as GroupItem;
                for (int i = 0; i < gi.Elements.Count; i++)
                {
                    Element e = gi.Elements[i];
                    if (e.UI.Selected)
                        return e;
                }
                return null;
            }
        }

        internal override Rectangle PreviewBounds
        {
            get
            {
                return base.PreviewBounds;
            }
            // An empty preview clears every element's preview. Otherwise each element keeps its
            // own Y and height and takes the group's X and width: a group preview of (50,0,120,40)
            // over an element preview of (0,10,80,20) gives (50,10,120,20).
            set
            {
                base.PreviewBounds = value;
                GroupItem gi = Item as GroupItem;
                for (int i = 0; i < gi.Elements.Count; i++)
                {
                    Element e = gi.Elements[i];
                    Rectangle rect = e.UI.PreviewBounds;
                    if (value == Rectangle.Empty)
                        rect = value;
                    else
                        rect = new Rectangle(value.X, rect.Y, value.Width, rect.Height);
                    e.UI.PreviewBounds = rect;
                }
            }
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);

            GroupItem gi = Item as GroupItem;

            for (int i = 0; i < gi.Elements.Count; i++)
            {
                Element e = gi.Elements[i];
                // Integer division sets each stripe's height: a height of 30 with 4 elements gives
                // stripes 7 pixels high at offsets 0, 7, 14 and 21, leaving the last 2 pixels
                // unfilled.
                int y1 = this.Bounds.Top + this.Bounds.Height / gi.Elements.Count * i;
                int y2 = this.Bounds.Top + this.Bounds.Height / gi.Elements.Count * (i + 1);

                Rectangle rect = Rectangle.FromLTRB(e.UI.Bounds.X,y1, e.UI.Bounds.Right, y2);
                
                Point start = new Point(e.UI.Bounds.X + e.UI.Bounds.Width/2, y1);
                Point end = new Point(e.UI.Bounds.X + e.UI.Bounds.Width / 2, y2);
                Color linearColor = ControlPaint.Light(e.Color);

                // Unlike ElementUI, there is no solid-brush fallback here, so each stripe relies
                // on y1 and y2 being different.
                using (Brush faceBrush = new LinearGradientBrush(start, end, e.Color, linearColor))
                    g.FillRectangle(faceBrush, rect);
                using (Pen pen = new Pen(e.BorderColor))
                    g.DrawRectangle(pen, rect);
            }

            // The caption covers the whole group rectangle, is centered vertically and is trimmed
            // with an ellipsis.
            TextRenderer.DrawText(g,
                                  gi.Caption,
                                  this.Body.Font,
                                  this.Bounds,
                                  this.Body.ForeColorBody,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            // Connector lines are drawn after the caption, so they lie over the text.
            for (int i = 0; i < gi.Elements.Count; i++)
            {
                Element e = gi.Elements[i];
                (e.UI as ElementUI).DrawLine(g, e.UI.Bounds);
            }

            // Selecting any single element highlights the whole group, even when the group itself
            // is not selected.
            bool sel = this.Selected;
            if (SelectedElement!= null)
            {
                sel = true;
            }

            if (sel)
            {
                using (Pen p = new Pen(BaseUI.SelectionColor, 2))
                    g.DrawRectangle(p, this.Bounds);
            }
                                
        }
    }
}
