// Stands in for DevExpress.XtraReports.UI.WinControlDrawMethod_Utils: how a control is drawn into an image.

namespace DevExpress.XtraReports.UI
{
    public enum WinControlDrawMethod_Utils
    {
        Default = 0,
        UseWMPaint = 1,
        UseWMPrint = 2,
        UseWMPaintRecursive = 3,
        UseWMPrintRecursive = 4
    }
}
