// Stands in for DevExpress.XtraReports.UI.WinControlImageType_Utils: the kind of image a control is drawn into.

namespace DevExpress.XtraReports.UI
{
    public enum WinControlImageType_Utils
    {
        Metafile = 0,
        Bitmap = 1
    }
}
