// Stands in for DevExpress.XtraReports.Native.XRControlPaint: draws a WinForms control into an image, a metafile when asked for one.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native
{
    public static class XRControlPaint
    {
        public static Image GetControlImage(Control control, WinControlDrawMethod_Utils drawMethod, WinControlImageType_Utils imageType)
        {
            Image image = UI.XRControlPaint.GetControlImage(control, drawMethod, imageType);
            if (imageType != WinControlImageType_Utils.Metafile) return image;
            using (Bitmap reference = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(reference))
            {
                IntPtr hdc = g.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(hdc, new RectangleF(0, 0, image.Width, image.Height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
                using (Graphics mg = Graphics.FromImage(metafile)) mg.DrawImage(image, 0, 0, image.Width, image.Height);
                image.Dispose();
                return metafile;
            }
        }
    }
}
