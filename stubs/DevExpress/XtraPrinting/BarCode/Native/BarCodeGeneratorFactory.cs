// Stands in for DevExpress.XtraPrinting.BarCode.Native.BarCodeGeneratorFactory: makes the generator of a bar code kind.
using System;

namespace DevExpress.XtraPrinting.BarCode.Native
{
    public static class BarCodeGeneratorFactory
    {
        public static BarCodeGeneratorBase Create(BarCodeSymbology symbology)
        {
            switch (symbology)
            {
                case BarCodeSymbology.QRCode: return new QRCodeGenerator();
                case BarCodeSymbology.DataMatrix: return new DataMatrixGenerator();
                case BarCodeSymbology.DataMatrixGS1: return new DataMatrixGS1Generator();
                case BarCodeSymbology.UPCA: return new UPCAGenerator();
                default: throw new ArgumentOutOfRangeException(nameof(symbology));
            }
        }
    }
}
