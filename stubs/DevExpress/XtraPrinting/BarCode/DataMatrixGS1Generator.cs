// Stands in for DevExpress.XtraPrinting.BarCode.DataMatrixGS1Generator: a DataMatrix code in GS1 form.
using ZXing;
using ZXing.Common;

namespace DevExpress.XtraPrinting.BarCode
{
    public class DataMatrixGS1Generator : DataMatrixGenerator
    {
        internal override EncodingOptions CreateOptions(int width, int height)
        {
            EncodingOptions options = base.CreateOptions(width, height);
            options.Hints[EncodeHintType.GS1_FORMAT] = true;
            return options;
        }
    }
}
