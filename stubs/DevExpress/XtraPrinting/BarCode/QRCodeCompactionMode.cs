// Stands in for DevExpress.XtraPrinting.BarCode.QRCodeCompactionMode: how a QR code packs its text.

namespace DevExpress.XtraPrinting.BarCode
{
    public enum QRCodeCompactionMode
    {
        AlphaNumeric = 0,
        Numeric = 1,
        Byte = 2
    }
}
