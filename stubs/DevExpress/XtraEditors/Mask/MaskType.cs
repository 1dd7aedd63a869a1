// Stands in for DevExpress.XtraEditors.Mask.MaskType: the kind of input mask.

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType
    {
        None = 0,
        DateTime = 1,
        DateTimeAdvancingCaret = 2,
        Numeric = 3,
        RegEx = 4,
        Regular = 5,
        Simple = 6,
        Custom = 7,
        TimeSpan = 8
    }
}
