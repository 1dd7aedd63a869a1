// Stands in for DevExpress.XtraPrinting.BarCode.BarCodeGeneratorBase: a bar code kind; draws the symbol of a text through ZXing.Net.
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace DevExpress.XtraPrinting.BarCode
{
    public abstract class BarCodeGeneratorBase
    {
        internal abstract BarcodeFormat Format { get; }

        internal virtual EncodingOptions CreateOptions(int width, int height)
        {
            return new EncodingOptions { Width = width, Height = height, Margin = 0 };
        }

        internal Bitmap Render(string text, int width, int height)
        {
            BarcodeWriter writer = new BarcodeWriter { Format = Format, Options = CreateOptions(width, height) };
            return writer.Write(text ?? string.Empty);
        }
    }
}
