// Stands in for DevExpress.XtraPrinting.PrintingSystem: holds the document of a link, draws its table page by page (as images, or to a printer).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;

namespace DevExpress.XtraPrinting
{
    public class PrintingSystem : Component
    {
        public Document Document { get; } = new Document();

        internal bool Landscape { get; set; }

        internal PaperKind PaperKind { get; set; } = PaperKind.A4;

        internal Margins Margins { get; set; } = new Margins(50, 50, 20, 20);

        // The pages as images (100 dpi, A4 or A5 by PaperKind); needs no printer.
        internal List<Bitmap> RenderPages()
        {
            Size paper = PaperKind == PaperKind.A5 ? new Size(583, 827) : new Size(827, 1169);
            if (Landscape) paper = new Size(paper.Height, paper.Width);
            Rectangle area = new Rectangle(Margins.Left, Margins.Top, paper.Width - Margins.Left - Margins.Right, paper.Height - Margins.Top - Margins.Bottom);
            List<Bitmap> pages = new List<Bitmap>();
            int next = 1;
            bool more = true;
            while (more)
            {
                Bitmap page = new Bitmap(paper.Width, paper.Height);
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    more = DrawPage(g, area, ref next);
                }
                pages.Add(page);
            }
            Document.PageCount = pages.Count;
            return pages;
        }

        // A PrintDocument drawing the table for a printer.
        internal PrintDocument CreatePrintDocument()
        {
            PrintDocument doc = new PrintDocument();
            doc.DefaultPageSettings.Landscape = Landscape;
            doc.DefaultPageSettings.Margins = Margins;
            if (doc.PrinterSettings.IsValid)
                foreach (PaperSize size in doc.PrinterSettings.PaperSizes)
                    if (size.Kind == PaperKind) doc.DefaultPageSettings.PaperSize = size;
            int next = 1;
            doc.BeginPrint += (s, e) => next = 1;
            doc.PrintPage += (s, e) => e.HasMorePages = DrawPage(e.Graphics, e.MarginBounds, ref next);
            return doc;
        }

        // Draws the caption row and the rows from next on that fit; columns share the width. Returns whether rows are left.
        private bool DrawPage(Graphics g, Rectangle area, ref int next)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f * Document.ScaleFactor))
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                int columns = Document.Table.Count == 0 ? 1 : Math.Max(1, Document.Table[0].Length);
                float width = (float)area.Width / columns;
                float height = font.GetHeight(g) + 4;
                float y = area.Top;
                if (Document.Table.Count > 0) y = DrawRow(g, Document.Table[0], bold, area.Left, y, width, height);
                while (next < Document.Table.Count && y + height <= area.Bottom) y = DrawRow(g, Document.Table[next++], font, area.Left, y, width, height);
                return next < Document.Table.Count;
            }
        }

        private static float DrawRow(Graphics g, string[] cells, Font font, float x, float y, float width, float height)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                RectangleF r = new RectangleF(x + i * width, y, width, height);
                g.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width, r.Height);
                g.DrawString(cells[i], font, Brushes.Black, new RectangleF(r.X + 2, r.Y + 2, r.Width - 4, r.Height - 2));
            }
            return y + height;
        }
    }
}
