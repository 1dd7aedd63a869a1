using Spire.Pdf;

namespace Pdf.Plugin
{
    /// <summary>
    /// Test Class to get a handle to PDF Application object for initializing Plugin
    /// </summary>
    public class PdfApplication
    {
        /// <summary>
        /// Create PdfDocument
        /// </summary>
        /// <returns></returns>
        public PdfDocument CreateSpireDocument()
        {
            // Each call returns a separate new document, and the caller owns and must dispose it.
            return new PdfDocument();
        }
    }
}
