using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using global::QuadeDor;
using global::QuadeDor.Export;
using global::QuadeDor.Items;

namespace Reports.Plugin.QuadeDor.Export.Pdf
{
    /// <summary>
    /// Writes the pages of a document to a PDF file: each page is recorded as a metafile and replayed by the PDF writer.
    /// </summary>
    public class ExportToPDF
    {
        public void Export(DocumentItem document, ExportSettings settings)
        {
            List<PageItem> pages = settings.SelectedPages;
            if (pages == null && settings.SelectedDocuments != null)
            {
                pages = new List<PageItem>();
                foreach (DocumentItem doc in settings.SelectedDocuments) pages.AddRange(doc.GetPages());
            }
            if (pages == null) pages = document.GetPages();

            string fileName = settings.FileName;
            if (!string.IsNullOrEmpty(settings.FolderName)) fileName = Path.Combine(settings.FolderName, fileName);

            ImPdfGenerator pdf = new ImPdfGenerator();
            if (!pdf.PdcStartDoc(fileName)) throw new InvalidOperationException(LastMessage(pdf));
            foreach (PageItem page in pages)
            {
                pdf.PdcStartPage(MmToTwips(page.Size.Width), MmToTwips(page.Size.Height));
                using (Metafile mf = page.CreatePageMetafile(PointF.Empty))
                    pdf.PdcDrawMetafile(mf, pdf.ScrResX, pdf.ScrResY);
                pdf.PdcEndPage();
            }
            pdf.PdcEndDoc();
            if (!pdf.PdcSaveFile(fileName)) throw new InvalidOperationException(LastMessage(pdf));
        }

        private static int MmToTwips(float mm)
        {
            return (int)Math.Round(mm / 25.4f * 1440f);
        }

        private static string LastMessage(ImPdfGenerator pdf)
        {
            string message, debug;
            pdf.PdcGetLastMessage(out message, out debug);
            return message;
        }
    }
}
