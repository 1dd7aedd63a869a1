// Stands in for DevExpress.Office.Utils.Units: conversions between pixels, millimetres and document units (1/300 inch).
using System.Drawing;

namespace DevExpress.Office.Utils
{
    public static class Units
    {
        private const float DocumentsPerInch = 300f;

        public static float DocumentsToPixelsF(float value, float dpi)
        {
            return value * dpi / DocumentsPerInch;
        }

        public static float PixelsToDocumentsF(float value, float dpi)
        {
            return value * DocumentsPerInch / dpi;
        }

        public static Point PixelsToDocuments(Point value, float dpiX, float dpiY)
        {
            return new Point((int)PixelsToDocumentsF(value.X, dpiX), (int)PixelsToDocumentsF(value.Y, dpiY));
        }

        public static float MillimetersToDocumentsF(float value)
        {
            return value * DocumentsPerInch / 25.4f;
        }

        public static float DocumentsToMillimetersF(float value)
        {
            return value * 25.4f / DocumentsPerInch;
        }
    }
}
