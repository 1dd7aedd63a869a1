// Stands in for DevExpress.XtraPrinting.XlsxExportOptionsEx: the options of an xlsx export, with a hook for each cell.
using DevExpress.Export;

namespace DevExpress.XtraPrinting
{
    public class XlsxExportOptionsEx
    {
        public XlsxExportOptionsEx()
        {
        }

        public XlsxExportOptionsEx(TextExportMode textExportMode)
        {
            TextExportMode = textExportMode;
        }

        public event CustomizeCellEventHandler CustomizeCell;

        public TextExportMode TextExportMode { get; set; }

        public ExportType ExportType { get; set; }

        public string SheetName { get; set; } = "Sheet";

        internal void RaiseCustomizeCell(CustomizeCellEventArgs e)
        {
            CustomizeCell?.Invoke(e);
        }
    }
}
