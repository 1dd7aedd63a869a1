// Stands in for DevExpress.XtraPrinting.BarCode.UPCAGenerator: the UPC-A kind, drawn by ZXing.Net.
using ZXing;

namespace DevExpress.XtraPrinting.BarCode
{
    public class UPCAGenerator : BarCodeGeneratorBase
    {
        internal override BarcodeFormat Format
        {
            get { return BarcodeFormat.UPC_A; }
        }
    }
}
