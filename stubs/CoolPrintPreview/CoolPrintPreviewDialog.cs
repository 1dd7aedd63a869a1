// Stand-in for CoolPrintPreview.CoolPrintPreviewDialog: the preview of a print document, shown by the WinForms print preview dialog.
namespace CoolPrintPreview
{
    public class CoolPrintPreviewDialog : System.Windows.Forms.PrintPreviewDialog
    {
        public CoolPrintPreviewDialog()
        {
            Width = 900;
            Height = 700;
        }
    }
}
