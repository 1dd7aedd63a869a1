/*
 * Draws the page frame, hit-tests clicks on the page area and snaps points to grid and item lines.
 * It stores the SheetItemControl that BaseUI.Sheet returns for the page and its elements. Snap
 * depends on GetSnapPoints(x, grid) returning an ascending list without duplicates, and that list
 * mixes the page edge with the lines of unselected children.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using QuadeDor.Designer.Controls;

using QuadeDor.Designer;
using System.Collections.Generic;
using QuadeDor.Items;
using System.Drawing.Printing;

namespace QuadeDor.UI
{
    /// <summary>
    /// <para>Класс для прорисовки страницы документа</para>
    /// </summary>
    public class PageUI : BaseUI
    {
        /// <summary>
        /// Draws the same page rectangle that CanSelect tests, placed at (-LeftMargin, -TopMargin)
        /// so the origin sits at the margin corner. It is widened by one pixel on each side so the
        /// frame lies just outside the page area. Nothing is drawn without a sheet.
        /// </summary>
        public override void Paint(UIPaintArgs e)
        {
            
            base.Paint(e);
            if (Sheet == null)
                return;
            using (Pen p = new Pen(Color.DarkGray, 1))
            {
            PageItem item = Owner as PageItem;
            float mmy = item.Converter.ConvertMMToPixels(item.Location.Y, true);
            float mmx = item.Converter.ConvertMMToPixels(item.Location.X, true);
            Rectangle r = item.Converter.ConvertMMToPixels(new RectangleF(new PointF(-item.LeftMargin, -item.TopMargin), item.Size),false);
            r = Rectangle.FromLTRB(r.Left - 1, r.Top - 1, r.Right + 1, r.Bottom + 1);
            e.Graphics.DrawRectangle(p, r);
            }
        }

        SheetItemControl sheetItemControl;
        public SheetItemControl SheetItemControl
        {
            get
            {
                return sheetItemControl;
            }
            set
            {
                sheetItemControl = value;
            }
        }

        /// <summary>
        /// Picks the nearest line on each axis by walking the ascending list while the distance
        /// does not grow and stopping at the first increase. On a tie the later, larger line wins.
        /// Example: x = 2.6 over 0, 1, 2, 3, 4 gives distances 2.6, 1.6, 0.6 and 0.4, then 1.4
        /// stops the walk, so x snaps to 3. Each list holds at least the page edge, so index 0
        /// exists.
        /// </summary>
        public PointF Snap(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            List<float> xs = GetSnapPoints(true, true);
            List<float> ys = GetSnapPoints(false, true);

            float diff = Math.Abs(x - xs[0]);
            int j = 0;
            for (int i = 1; i < xs.Count; i++)
            {
                float p = xs[i];
                float d = Math.Abs(x - p);
                if (d > diff)
                {
                    break;
                }
                else
                {
                    j = i;
                    diff = d;
                }
            }
            x = xs[j];
            diff = Math.Abs(y - ys[0]);
            j = 0;
            for (int i = 1; i < ys.Count; i++)
            {
                float p = ys[i];
                float d = Math.Abs(y - p);
                if (d > diff)
                {
                    break;
                }
                else
                {
                    j = i;
                    diff = d;
                }
            }
            y = ys[j];
            return new PointF(x, y);

        }

        public override bool CanSelect(MouseEventArgs e)
        {
            // Converts the mouse position to page coordinates first, so the test compares against
            // the page area without its screen offset.
            e = GetArgs(e);
            PageItem item = Owner as PageItem;
            return item.Converter.ConvertMMToPixels(new RectangleF(new PointF(-item.LeftMargin, -item.TopMargin), item.Size), false).Contains(e.Location);
        }

        /// <summary>
        /// Adds the page's far edge measured from the margin origin. Example: Width 210 with
        /// LeftMargin 20 gives 190; the vertical case uses Height minus TopMargin.
        /// </summary>
        internal override List<float> GetSnapPoints(bool x)
        {
            List<float> v = base.GetSnapPoints(x);
            if (x)
                v.Add((Owner as PageItem).Width - (Owner as PageItem).LeftMargin);
            else v.Add((Owner as PageItem).Height - (Owner as PageItem).TopMargin);
            return v;
        }


        /// <summary>
        /// Same lines and order as GetSnapPoints(x, grid), converted to decimal.
        /// </summary>
        internal List<decimal> GetSnapPointsD(bool x, bool grid)
        {
            List<float> pointsF = GetSnapPoints(x, grid);
            List<decimal> points = new List<decimal>();
            foreach (float f in pointsF)
            {
                points.Add((decimal)f);
            }
            return points;
        }
        /// <summary>
        /// With grid on, it adds every whole unit from 0 up to just below the page size, so a width
        /// of 210 gives 0 through 209. It then adds the page edge and the lines of every unselected
        /// child, so a selection never snaps to its own lines. Finally it sorts and removes
        /// repeats, which Snap relies on.
        /// </summary>
        internal List<float> GetSnapPoints(bool x, bool grid)
        {       // список прямых привязки
            List<float> res = new List<float>();
            float step = 1;
            if (x)
            {
                if (grid)
                {
                    float p = (Owner as PageItem).Size.Width;
                    for (float j = 0; j < p; j += step)
                    {
                        res.Add(j);
                    }
                }
            }
            else
            {
                if (grid)
                {
                    float p = (Owner as PageItem).Size.Height;
                    for (float j = 0; j < p; j += step)
                    {
                        res.Add(j);
                    }
                }
            }

            res.AddRange(GetSnapPoints(x));
            foreach (BaseItem item in Owner.AllChilds)
            {
                // Selected children are skipped here, so only other items contribute lines.
                if (item.ItemUI.Selected == false)
                    res.AddRange(item.ItemUI.GetSnapPoints(x));
            }
            res.Sort();
            List<float> points = new List<float>();
            foreach (float f in res)
            {
                if (!points.Contains(f))
                {
                    points.Add(f);
                }
            }
            return points;
        }
    }
}
