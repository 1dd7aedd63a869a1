// Stands in for DevExpress.XtraPrinting.BarCode.Native.BarCodeSymbology: the bar code kinds the factory makes.

namespace DevExpress.XtraPrinting.BarCode.Native
{
    public enum BarCodeSymbology
    {
        QRCode = 0,
        DataMatrix = 1,
        DataMatrixGS1 = 2,
        UPCA = 3
    }
}
