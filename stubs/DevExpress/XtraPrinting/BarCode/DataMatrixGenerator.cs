// Stands in for DevExpress.XtraPrinting.BarCode.DataMatrixGenerator: the DataMatrix kind, with a fixed matrix size when asked.
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;

namespace DevExpress.XtraPrinting.BarCode
{
    public class DataMatrixGenerator : BarCodeGeneratorBase
    {
        public DataMatrixCompactionMode CompactionMode { get; set; } = DataMatrixCompactionMode.ASCII;

        public DataMatrixSize MatrixSize { get; set; } = DataMatrixSize.MatrixAuto;

        internal override BarcodeFormat Format
        {
            get { return BarcodeFormat.DATA_MATRIX; }
        }

        internal override EncodingOptions CreateOptions(int width, int height)
        {
            DatamatrixEncodingOptions options = new DatamatrixEncodingOptions { Width = width, Height = height, Margin = 0, SymbolShape = SymbolShapeHint.FORCE_SQUARE };
            switch (CompactionMode)
            {
                case DataMatrixCompactionMode.C40: options.DefaultEncodation = Encodation.C40; break;
                case DataMatrixCompactionMode.Text: options.DefaultEncodation = Encodation.TEXT; break;
                case DataMatrixCompactionMode.X12: options.DefaultEncodation = Encodation.X12; break;
                case DataMatrixCompactionMode.Edifact: options.DefaultEncodation = Encodation.EDIFACT; break;
                case DataMatrixCompactionMode.Binary: options.DefaultEncodation = Encodation.BASE256; break;
                default: options.DefaultEncodation = Encodation.ASCII; break;
            }
            if (MatrixSize != DataMatrixSize.MatrixAuto)
            {
                // Matrix10x10 is 10, each further size adds 2 modules.
                int modules = 10 + 2 * ((int)MatrixSize - (int)DataMatrixSize.Matrix10x10);
                options.MinSize = new Dimension(modules, modules);
                options.MaxSize = new Dimension(modules, modules);
            }
            return options;
        }
    }
}
