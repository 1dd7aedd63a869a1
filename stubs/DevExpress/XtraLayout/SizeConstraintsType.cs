// Stands in for DevExpress.XtraLayout.SizeConstraintsType: whether a layout item keeps its control's own size limits.
namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType
    {
        Default = 0,
        SupportHorzAlignment = 1,
        Custom = 2
    }
}
