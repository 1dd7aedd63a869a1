/*
 * Prints a report item, either a single page or a document of pages, through the PrintDocument
 * event cycle. OnBeginPrint resets the position and calls FindNextPage to choose the first page.
 * Each OnPrintPage draws the page at currentPrintPage, scaled to fit when its document asks for
 * it, then calls FindNextPage to advance by the printer's range setting (all, some or selected
 * pages). On duplex printers a blank side can be inserted so that a new document does not start on
 * the back of the previous one's last sheet. OnQueryPageSettings takes orientation from the page
 * the position points at, and OnEndPrint marks printed documents and saves them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using QuadeDor.Items;
using Calculation.Service;

namespace QuadeDor
{
	public class DPrintDocument : PrintDocument
	{
		/// <summary>
		/// Shared by every instance: recorded when a print begins and applied in the constructor,
		/// so the next document defaults to the printer used last.
		/// </summary>
		public static string lastPrinterName;
		private BaseItem printItem;
		public PrintRange PrintRange;
		/// <summary>
		/// Pages chosen for the Selection range; OnPrintPage draws only these and stops once as
		/// many selected pages were drawn as this list holds.
		/// </summary>
		public List<PageItem> SelectedPrintPages = new List<PageItem>();
		public List<PageItem> SelectedPrintPagesPrinted = new List<PageItem>();
        /// <summary>
        /// Index into PagesToPrint of the page drawn next; -1 before the first FindNextPage call of
        /// a run.
        /// </summary>
        private int currentPrintPage = 0;
        /// <summary>
        /// Set by FindNextPage when a blank duplex side must come before the next page; while set,
        /// currentPrintPage still points at the page just drawn.
        /// </summary>
        private bool printEmtyPage = false;
        /// <summary>
        /// Zero-based count of sides emitted in this run, blanks included, 0 for the first; its
        /// parity tells FindNextPage whether the last side was a front (even) or a back (odd).
        /// </summary>
        private int currentPrintedPageNumber = 0;

        public DPrintDocument(BaseItem item)
			: base()
		{
			// addded to handle: Nastartoval se podežrily tiskový systém. Zkontrolujte připojení k tiskárně nebo jestli je tiskárna kompatibilní.
			// it throw exception after printing laboratorny dokument, but after second call there is no error
			if (lastPrinterName != null)
				PrinterSettings.PrinterName = lastPrinterName;

			printItem = item;

			// pagesmin- and max- is added becouse printig throw error, but after second call it works, this reset those values
			PrinterSettings.MinimumPage = 0;
			// MaximumPage is the page count of the item, e.g. 5 for a five-page document, and
			// ToPage below defaults to it so the whole range is offered.
			PrinterSettings.MaximumPage = PagesToPrint.Count;

			PrinterSettings.FromPage = 1;
			PrinterSettings.ToPage = PrinterSettings.MaximumPage;
		}

        private BaseItem Page
		{
			get { return printItem; }
		}

		private BaseItemsList PagesToPrint
		{
			// Rebuilt on every access from the item, so the indices used across calls rely on the
			// item's pages staying the same during a print.
			get
			{
                var toPrint = new BaseItemsList();
				// page is single, so just add it
				if (Page as PageItem != null)
				{
					toPrint.Add(Page);
				} else // page is document, so add all pages inside document
				{
					toPrint.AddRange((Page as DocumentItem).GetAllPages());
				}				
				return toPrint;
			}
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// Remembered before printing so the next DPrintDocument opens on the same printer.
			lastPrinterName = PrinterSettings.PrinterName;
			base.OnBeginPrint(e);
			SelectedPrintPagesPrinted = new List<PageItem>();
            // Position is reset to before the first page; FindNextPage then moves to the first
            // page the range includes, e.g. index 2 when FromPage is 3.
            this.currentPrintPage = -1;
            printEmtyPage = false;
            currentPrintedPageNumber = -1;
            FindNextPage();
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            // Only for document prints that are not previews: each nested document backed by a row
            // whose chapter element has a PrintedBy property is marked printed, with the current
            // user and time, and saved.
            if (printItem is DocumentItem && !PrintController.IsPreview)
            {
                DocumentItem document = (DocumentItem)printItem;
                var docs = document.GetAllDocuments();
                foreach (DocumentItem doc in docs)
                {
                    if (doc.Reference != null && doc.Reference.Object is Calculation.Database.Row)
                    {
                        var chapterElement = (doc.Reference.Object as Calculation.Database.Row).ChapterElement;
                        if (chapterElement.Properties["PrintedBy"] != null)
                        {
                            // dynamic resolves Printed, PrintedBy, PrintedDate and Save on the row
                            // at runtime.
                            dynamic objectRef = doc.Reference.Object;
                            objectRef.Printed = true;
                            objectRef.PrintedBy = Calculation.Database.User.CurrentUser.UserObject as Calculation.Database.Row;
                            objectRef.PrintedDate = global::Service.IxsafenDateTime.CurrentTime;
                            objectRef.Save();
                        }
                    }
                }
            }
            base.OnEndPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            currentPrintedPageNumber++;
            // A pending blank side: nothing is drawn, more pages follow, and FindNextPage now
            // makes the advance it held back.
            if (printEmtyPage)
            {
                e.HasMorePages = true;
                FindNextPage();
            }
            else
            {
                bool isPreview = false;
                isPreview = PrintController.IsPreview;

                var page = PagesToPrint[currentPrintPage] as PageItem;
                bool printPage = true;
                bool again = true;

                if (PrinterSettings.PrintRange == PrintRange.AllPages)
                {
                    // All pages: continue until the last index has been drawn.
                    again = (currentPrintPage) < PagesToPrint.Count - 1;
                }
                if (PrinterSettings.PrintRange == PrintRange.SomePages)
                {
                    // Page numbers are one-based here: index 2 is page 3, drawn when FromPage <= 3
                    // <= ToPage; printing continues while the page number is below ToPage and
                    // pages remain.
                    printPage = currentPrintPage+1 >= e.PageSettings.PrinterSettings.FromPage && !(currentPrintPage+1 > e.PageSettings.PrinterSettings.ToPage);
                    again = ((currentPrintPage+1 < e.PageSettings.PrinterSettings.ToPage) && (currentPrintPage < PagesToPrint.Count - 1));
                }
                if (PrinterSettings.PrintRange == PrintRange.Selection)
                {
                    printPage = SelectedPrintPages.Contains(page);
                    if (printPage) // must check again, there could be the same page selected more times
                        SelectedPrintPagesPrinted.Add(page);

                    again = SelectedPrintPagesPrinted.Count < SelectedPrintPages.Count && (currentPrintPage < PagesToPrint.Count - 1);
                }

                if (printPage && (PagesToPrint.Count == 0 || PagesToPrint.Contains(page)))
                {
                    var doc = page.Parent as DocumentItem;
                    // Scale to fit
                    if (doc.FitToPage)
                    {
                        // The target is the drawable region of the sheet; the page's full size
                        // plus its own margins is scaled into it.
                        var a = e.Graphics.VisibleClipBounds;
                        if (isPreview)
                        {
                            // There is a chance that VisibleClipBound returns the size of the whole page not including margins
                            // Let's calculate visible clip bounds manually from the printable area
                            Size size = Size.Round(e.PageSettings.PrintableArea.Size);
                            if (e.PageSettings.Landscape)
                            {
                                // In landscape the printable area is swapped so that the width is
                                // taken from its height.
                                size.Width = size.Height;
                                size.Height = (int)e.PageSettings.PrintableArea.Size.Width;
                            }
                            a = new RectangleF(new PointF(0, 0), size);
                        }
                        if (a.Location.X >= 0 && a.Location.Y >= 0)
                        {
                            Rectangle printRect = e.PageBounds;
                            if (page.Landscape)
                                printRect = new Rectangle(0, 0, page.Converter.MmToHundredthsOfInch(page.Size.Height), page.Converter.MmToHundredthsOfInch(page.Size.Width));
                            else
                                printRect = new Rectangle(0, 0, page.Converter.MmToHundredthsOfInch(page.Size.Width), page.Converter.MmToHundredthsOfInch(page.Size.Height));
                            Margins printMargins = new Margins(page.Converter.MmToHundredthsOfInch(page.LeftMargin), page.Converter.MmToHundredthsOfInch(page.RightMargin), page.Converter.MmToHundredthsOfInch(page.TopMargin), page.Converter.MmToHundredthsOfInch(page.BottomMargin));
                            printRect = new Rectangle(0, 0, printRect.Width + printMargins.Left + printMargins.Right, printRect.Height + printMargins.Bottom + printMargins.Top);
                            float zoomX = 1;
                            float zoomY = 1;

                            // When the page is landscape but the target area and the page
                            // rectangle differ in which side is longer, each axis is scaled
                            // against the other side of the area; e.g. a 1100 by 850 page against
                            // an 800 by 1000 area gives zoomX 1000/1100 and zoomY 800/850.
                            if (page.Landscape && !((a.Width < a.Height) == (printRect.Width < printRect.Height)))
                            {
                                // Reverse width and height when printer uses different orientation compared to page settings
                                zoomX = a.Height / printRect.Width;
                                zoomY = a.Width / printRect.Height;
                            }
                            else
                            {
                                // Axes scale independently, e.g. a 1000-wide page in an 800-wide
                                // area gives zoomX 0.8, so the aspect ratio can change.
                                zoomX = a.Width / printRect.Width;
                                zoomY = a.Height / printRect.Height;
                            }
                            e.Graphics.ScaleTransform(zoomX, zoomY);
                            e.Graphics.TranslateTransform(zoomX, zoomY);
                        }
                    }

                    // Content is painted before borders so borders lie on top; both passes share
                    // one cache that is disposed after the page.
                    using (GraphicCache cache = new GraphicCache())
                    {
                        page.Paint(new PaintArgs(e.Graphics, cache, PaintMode.Print, LayoutType.Content));
                        page.Paint(new PaintArgs(e.Graphics, cache, PaintMode.Print, LayoutType.Borders));
                    }
                }

                // Decided by the range branch above; FindNextPage then positions the next call.
                e.HasMorePages = again;

                FindNextPage();
            }
        }

        private void FindNextPage()
        {
            // Starts from the current index; each range rule picks a candidate n, and only the
            // final assignment commits it.
            int n = currentPrintPage;
            if (PrinterSettings.PrintRange == PrintRange.AllPages)
            {
                n++;
            }
            if (PrinterSettings.PrintRange == PrintRange.SomePages)
            {
                // Before the range, jump straight to the index of FromPage; e.g. at -1 with
                // FromPage 3, n becomes 2.
                if (n+1 < PrinterSettings.FromPage)
                {
                    n = PrinterSettings.FromPage - 1;
                }
                else
                    n++;
            }
            if (PrinterSettings.PrintRange == PrintRange.Selection)
            {
                // Scans forward for the next selected page; if none is found n stays at the
                // current index and the step below moves one past it.
                for (int i = n+1; i < PagesToPrint.Count; i++)
                {
                    if (SelectedPrintPages.Contains(PagesToPrint[i] as PageItem))
                    {
                        n = i;
                        break;
                    }
                }
                if (n == currentPrintPage)
                    n++;
            }
            if (n < PagesToPrint.Count)
            {
                LogManager.Add(PrinterSettings.Duplex.ToString(), true);
                // Duplex only: after an even-numbered side (a front), if the next page belongs to
                // a different document, a blank back is requested instead of advancing, except in
                // preview.
                if (PrinterSettings.Duplex == System.Drawing.Printing.Duplex.Horizontal || PrinterSettings.Duplex == System.Drawing.Printing.Duplex.Vertical)
                {
                    // Skipped on the first call of a run and right after a blank, so a blank is
                    // never followed by another blank.
                    if (currentPrintPage != -1 && !printEmtyPage)
                    {
                        LogManager.Add(currentPrintedPageNumber.ToString(), true);
                        if (currentPrintedPageNumber % 2 == 0)

                        {
                            var page1 = PagesToPrint[this.currentPrintPage] as PageItem;
                            var page2 = PagesToPrint[n] as PageItem;

                            LogManager.Add((page1.Document != page2.Document).ToString(), true);

                            if (page1.Document != page2.Document)
                            {
                                if (!PrintController.IsPreview)
                                {
                                    LogManager.Add("printEmtyPage", true);
                                    this.printEmtyPage = true;
                                    // Returning keeps currentPrintPage unchanged; the blank side
                                    // is emitted next and the following call makes the advance.
                                    return;
                                }
                            }
                        }
                    }

                }
            }
            printEmtyPage = false;
            currentPrintPage = n;
        }

        protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);
			PageSettings pageSettings = e.PageSettings;
			if (pageSettings == null)
				pageSettings = new PageSettings();
			// Uses the page the position points at, which during a pending blank is the page just
			// drawn, so the blank side takes that page's orientation.
			PageItem item = PagesToPrint[currentPrintPage] as PageItem;
			bool landscape = item.Landscape;
			if (pageSettings.PrinterSettings.PrintToFile)
			{
				// Paper size is set from the page size only when printing to a file; otherwise the
				// printer's paper is kept.
				pageSettings.PaperSize = new PaperSize("Custom", item.Converter.MmToHundredthsOfInch(item.Size.Width), item.Converter.MmToHundredthsOfInch(item.Size.Height));
			}
			pageSettings.Landscape = landscape;
		}
	}
}
