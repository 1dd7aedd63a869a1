using System.Drawing.Printing;
using System.Windows.Forms;

namespace ReportsPlugin.PrintDialog
{
    /// <summary>
    /// The print dialog of a document: printer, pages and copies, written into the document's printer settings.
    /// </summary>
    public class PrintDocumentDialog : System.ComponentModel.Component
    {
        private System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog();

        public PrintDocumentDialog(PrintDocument document)
        {
            dialog.Document = document;
            dialog.AllowSomePages = true;
            dialog.UseEXDialog = true;
        }

        public DialogResult ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }
}
