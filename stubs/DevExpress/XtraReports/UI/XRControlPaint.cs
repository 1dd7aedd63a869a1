// Stands in for DevExpress.XtraReports.UI.XRControlPaint: draws a WinForms control into a bitmap.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraReports.UI
{
    public static class XRControlPaint
    {
        public static Image GetControlImage(Control control, WinControlDrawMethod_Utils drawMethod, WinControlImageType_Utils imageType)
        {
            BarCodeControl barCode = control as BarCodeControl;
            if (barCode != null) return barCode.Render();
            Bitmap bitmap = new Bitmap(System.Math.Max(1, control.Width), System.Math.Max(1, control.Height));
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap;
        }
    }
}
