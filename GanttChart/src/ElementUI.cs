/*
 * Draws one Element as a bar with a vertical gradient, an optional hatch, a border and a thicker
 * selection border, then draws its nested elements over it. Selecting a bar also selects or
 * deselects each nested element, and deselecting clears its main-selection flag. DrawLine draws,
 * for a selected bar, connector lines from the previous element in the series and from that
 * element's last nested elements. GroupItemUI calls DrawLine directly so that grouped elements get
 * the same connectors.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

namespace GanttChart
{
    public class ElementUI:BaseUI
    {
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            // Item must be an Element; any other type makes elem null and the loop below throws.
            set
            {
                base.Selected = value;
                if (!value)
                {
                    // Clearing selection also drops the main-selection highlight, so no bar stays
                    // magenta after being deselected.
                    this.MainSelected = false;
                }
                Element elem = this.Item as Element;
                foreach (Element el in elem.Elements)
                {
                    // Recurses through ElementUI.Selected of each child, so the whole nested tree
                    // follows the parent.
                    el.UI.Selected = value;
                }
            }
        }
        
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            Rectangle r = this.Bounds;

            Element elem = this.Item as Element;
            // Start and end lie on the vertical center line, so the gradient runs from top to
            // bottom.
            Point start = new Point(r.X + r.Width / 2, r.Y);
            Point end = new Point(r.X + r.Width / 2, r.Bottom);
            Color linearColor = ControlPaint.Light(elem.Color);
            // With Gradient set, the fade goes toward HatchColor rather than toward a lighter
            // shade of the bar color.
            if(elem.Gradient)
            {
                linearColor = elem.HatchColor;
            }
            Brush faceBrush = null;
            // A zero-height rectangle would give equal start and end points for the gradient
            // brush, so a solid brush is used instead.
            if (start.Y != end.Y)
            {
                faceBrush = new LinearGradientBrush(start, end, elem.Color, linearColor);
            }
            else
            {
                faceBrush = new System.Drawing.SolidBrush(elem.Color);
            }
            
            g.FillRectangle(faceBrush, r);
            faceBrush.Dispose();
            // HatchStyle is nullable; when it has a value, the hatch is painted over the gradient
            // using HatchColor on the element color.
            if (elem.HatchStyle != null)
            {
                Brush brush = new HatchBrush((HatchStyle)elem.HatchStyle, elem.HatchColor, elem.Color);
                g.FillRectangle(brush, r);
                brush.Dispose();
            }
            Pen borderPen = new Pen(elem.BorderColor, elem.Width);
            g.DrawRectangle(borderPen, r);
            borderPen.Dispose();
            // The 3-pixel highlight is drawn over the normal border; main selection takes the
            // magenta color over the ordinary selection color.
            if (this.Selected || this.MainSelected)
            {

                if (this.MainSelected)
                    borderPen = new Pen(BaseUI.MainSelectionColor, 3);
                else
                    borderPen = new Pen(BaseUI.SelectionColor, 3);
                g.DrawRectangle(borderPen, r);
                borderPen.Dispose();
            }

            string txt = elem.Caption;
            // The caption is drawn only on bars wider than 400 pixels, right-aligned and trimmed
            // with an ellipsis through HeaderUI.PrintText.
            if (r.Width > 400)
            {
                Brush wBrush = new SolidBrush(this.Body.ForeColorBody);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Far;
                sf.LineAlignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                HeaderUI.PrintText(g, txt, this.Body.Font, wBrush, r, sf);
                wBrush.Dispose();
                sf.Dispose();
            }

            DrawLine(g, r);
            
            // Children are drawn after the parent's fill and caption, so they appear on top of it.
            foreach (Element element in elem.Elements)
            {

                element.UI.Draw(g);
            }
        }

        /// <summary>
        /// Draws nothing unless the series enables DrawSelectedLine and this element is selected
        /// and has a previous element.
        /// </summary>
        public void DrawLine(Graphics g, Rectangle elemBounds)
        {
            Element elem = this.Item as Element;
            if(! elem.Series.DrawSelectedLine)
                return;

            if (this.Selected )
            {
                if (elem.PrevElement != null)
                {
                    // Sources are the previous element plus every nested element of it that has no
                    // NextElement of its own.
                    List<Element> list = new List<Element>();
                    list.Add(elem.PrevElement);
                    if (elem.PrevElement.Elements.Count > 0)
                    {
                        foreach (Element el in elem.PrevElement.Elements)
                        {
                            if (el.NextElement == null)
                            {
                                list.Add(el);
                            }
                        }
                    }

                    Pen p = new Pen(BaseUI.SelectionColor, 2);
                    foreach (Element e2 in list)
                    {
                        Point pp1 = Point.Empty;
                        Point pp2 = Point.Empty;
                        Point pp3 = Point.Empty;
                        // Each connector runs from the middle of the source's right edge, down or
                        // up to this bar's middle height, then across to this bar's left edge.
                        // Example: a source with right 200 and middle 30 and a bar with left 250
                        // and middle 60 give the points (200,30), (200,60) and (250,60).
                        Rectangle r2 = e2.UI.Bounds;

                        int left = elemBounds.Left;
                        int right = r2.Right;
                        // Both branches take the source's vertical middle, from the top or from
                        // the bottom; for odd heights they differ by one pixel: top 10 and height
                        // 5 give 12 here and 13 below.
                        if (r2.Bottom > elem.UI.Bounds.Bottom)
                        {
                            pp1 = new Point(right, r2.Top + r2.Height / 2);
                            pp2 = new Point(right, elemBounds.Bottom - elemBounds.Height / 2);
                            pp3 = new Point(left, elemBounds.Bottom - elemBounds.Height / 2);
                        }
                        else
                        {
                            pp1 = new Point(right, r2.Bottom - r2.Height / 2);
                            pp2 = new Point(right, elemBounds.Bottom - elemBounds.Height / 2);
                            pp3 = new Point(left, elemBounds.Bottom - elemBounds.Height / 2);
                        }


                        List<Point> lp = new List<Point>();
                        lp.Add(pp1);
                        lp.Add(pp2);
                        lp.Add(pp3);
                        if (lp.Count > 1)
                        {
                            // The arrow head is added only when the horizontal segment is at least
                            // 15 pixels long; shorter segments get a flat end.
                            if (Math.Abs(pp3.X - pp2.X) >= 15)
                            {
                                using (AdjustableArrowCap cap = new  AdjustableArrowCap(5, 5))
                                    p.CustomEndCap = cap;
                            }
                            else
                                p.EndCap = LineCap.Flat;
                            g.DrawLines(p, lp.ToArray());
                        }
                    }
                    // One pen is shared by all connectors and released after the last one is
                    // drawn.
                    p.Dispose();
                }
            }
        }
    }
}
