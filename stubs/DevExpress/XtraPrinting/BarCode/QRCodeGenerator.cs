// Stands in for DevExpress.XtraPrinting.BarCode.QRCodeGenerator: the QR code kind; Byte compaction keeps the text as UTF-8.
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace DevExpress.XtraPrinting.BarCode
{
    public class QRCodeGenerator : BarCodeGeneratorBase
    {
        public QRCodeCompactionMode CompactionMode { get; set; } = QRCodeCompactionMode.AlphaNumeric;

        internal override BarcodeFormat Format
        {
            get { return BarcodeFormat.QR_CODE; }
        }

        internal override EncodingOptions CreateOptions(int width, int height)
        {
            QrCodeEncodingOptions options = new QrCodeEncodingOptions { Width = width, Height = height, Margin = 0 };
            if (CompactionMode == QRCodeCompactionMode.Byte) options.CharacterSet = "UTF-8";
            return options;
        }
    }
}
