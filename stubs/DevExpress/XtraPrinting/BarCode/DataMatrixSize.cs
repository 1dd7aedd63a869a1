// Stands in for DevExpress.XtraPrinting.BarCode.DataMatrixSize: the fixed size of a DataMatrix code (or automatic).

namespace DevExpress.XtraPrinting.BarCode
{
    public enum DataMatrixSize
    {
        MatrixAuto = 0,
        Matrix10x10 = 1,
        Matrix12x12 = 2,
        Matrix14x14 = 3,
        Matrix16x16 = 4,
        Matrix18x18 = 5,
        Matrix20x20 = 6,
        Matrix22x22 = 7,
        Matrix24x24 = 8,
        Matrix26x26 = 9
    }
}
