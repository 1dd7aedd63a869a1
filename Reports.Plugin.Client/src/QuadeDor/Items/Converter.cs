using System;
using System.Drawing;
using System.Globalization;

namespace QuadeDor.Items
{
    /// <summary>
    /// Converts the millimetres of a layout to pixels of a device with the given resolution and zoom, and holds the unit helpers.
    /// </summary>
    public class Converter
    {
        public const float MmPerInch = 25.4f;

        private int dpi = 96;
        private float zoom = 1f;

        public int Dpi { get { return dpi; } set { dpi = value; } }

        public float Zoom { get { return zoom; } set { zoom = value; } }

        private float Scale(bool noZoom)
        {
            return dpi / MmPerInch * (noZoom ? 1f : zoom);
        }

        /// <summary>
        /// Pixels of a length in millimetres; with noZoom the zoom is left out (the caller scales the graphics itself).
        /// </summary>
        public int ConvertMMToPixels(float mm, bool noZoom = false)
        {
            return (int)Math.Round(mm * Scale(noZoom));
        }

        public Rectangle ConvertMMToPixels(RectangleF mm, bool noZoom = false)
        {
            float s = Scale(noZoom);
            return Rectangle.Round(new RectangleF(mm.X * s, mm.Y * s, mm.Width * s, mm.Height * s));
        }

        public float ConvertMMToPixelsF(float mm)
        {
            return mm * Scale(false);
        }

        public RectangleF ConvertMMToPixelsF(RectangleF mm)
        {
            float s = Scale(false);
            return new RectangleF(mm.X * s, mm.Y * s, mm.Width * s, mm.Height * s);
        }

        public SizeF ConvertMMToPixelsF(SizeF mm)
        {
            float s = Scale(false);
            return new SizeF(mm.Width * s, mm.Height * s);
        }

        public float ConvertPixelsToMM(float pixels)
        {
            return pixels / Scale(false);
        }

        public int MmToHundredthsOfInch(float mm)
        {
            return (int)Math.Round(mm / MmPerInch * 100);
        }

        public static int MmToPixels(float mm, float dpi = 96)
        {
            return (int)Math.Round(mm * dpi / MmPerInch);
        }

        public static float PixelsToMm(float pixels, float dpi = 96)
        {
            return pixels * MmPerInch / dpi;
        }

        public static float PointToMm(float points)
        {
            return points * MmPerInch / 72f;
        }

        public static float MmToPoints(float mm)
        {
            return mm * 72f / MmPerInch;
        }

        public static float MmToInch(float mm)
        {
            return mm / MmPerInch;
        }

        /// <summary>
        /// Width in characters of the default spreadsheet font (7 pixels a character, 5 pixels of padding).
        /// </summary>
        public static float PixelsToCharacters(float pixels)
        {
            return Math.Max(0, (pixels - 5) / 7f);
        }

        public static float Round(float value, int digits = 2)
        {
            return (float)Math.Round(value, digits);
        }

        public static decimal RoundD(double value, int digits = 2)
        {
            return Math.Round((decimal)value, digits);
        }

        public static bool TryParse(string s, out float value)
        {
            return float.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public static class UnitsConverter
    {
        public static float PixelsToMm(int pixels, float dpi)
        {
            return Converter.PixelsToMm(pixels, dpi);
        }
    }
}
