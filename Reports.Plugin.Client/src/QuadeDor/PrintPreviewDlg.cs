namespace QuadeDor
{
    /// <summary>
    /// The print preview of the designer's page: the WinForms print preview over the page's print document.
    /// </summary>
    public class PrintPreviewDlg : System.Windows.Forms.PrintPreviewDialog
    {
        public PrintPreviewDlg()
        {
            Width = 800;
            Height = 600;
        }
    }
}
