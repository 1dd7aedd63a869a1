// Stands in for DevExpress.XtraPrinting.PrintableComponentLink: builds the printing system's document from a grid or tree list.
using System.ComponentModel;
using System.Drawing.Printing;

namespace DevExpress.XtraPrinting
{
    public class PrintableComponentLink : Component
    {
        public PrintableComponentLink()
            : this(new PrintingSystem())
        {
        }

        public PrintableComponentLink(PrintingSystem printingSystem)
        {
            PrintingSystem = printingSystem;
        }

        public PrintingSystem PrintingSystem { get; set; }

        public IComponent Component { get; set; }

        public bool Landscape { get; set; }

        public PaperKind PaperKind { get; set; } = PaperKind.A4;

        public Margins Margins { get; set; } = new Margins(50, 50, 20, 20);

        // The printer dialog, then the document printed on the chosen printer.
        public void PrintDlg()
        {
            System.Drawing.Printing.PrintDocument doc = PrintingSystem.CreatePrintDocument();
            using (System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog { Document = doc, UseEXDialog = true })
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) doc.Print();
        }

        public void CreateDocument()
        {
            PrintingSystem.Landscape = Landscape;
            PrintingSystem.PaperKind = PaperKind;
            PrintingSystem.Margins = Margins;
            ITableSource source = Component as ITableSource;
            PrintingSystem.Document.Table = source == null ? new System.Collections.Generic.List<string[]>() : TableExporter.GetTextTable(source);
        }
    }
}
