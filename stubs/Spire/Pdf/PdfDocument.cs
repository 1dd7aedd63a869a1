// Stand-in for Spire.Pdf.PdfDocument (Spire.PDF): a new, empty document; only the constructor is called.
using System;

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
