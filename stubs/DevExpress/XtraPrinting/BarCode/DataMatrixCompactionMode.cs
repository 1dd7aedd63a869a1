// Stands in for DevExpress.XtraPrinting.BarCode.DataMatrixCompactionMode: how a DataMatrix code packs its text.

namespace DevExpress.XtraPrinting.BarCode
{
    public enum DataMatrixCompactionMode
    {
        ASCII = 0,
        C40 = 1,
        Text = 2,
        X12 = 3,
        Edifact = 4,
        Binary = 5
    }
}
