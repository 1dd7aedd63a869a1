// Stands in for DevExpress.XtraGrid.Views.BandedGrid.OptionsBand: whether a band's width is fixed.
namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class OptionsBand
    {
        public bool FixedWidth { get; set; }
    }
}
