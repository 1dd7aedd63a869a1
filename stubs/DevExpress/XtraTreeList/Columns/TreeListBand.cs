// Stands in for DevExpress.XtraTreeList.Columns.TreeListBand: a captioned group of tree list columns.
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListBand
    {
        public TreeListBand()
        {
            Columns = new TreeListBandColumnCollection(this);
        }

        public string Name { get; set; }

        public string Caption { get; set; } = string.Empty;

        public bool Visible { get; set; } = true;

        public int Width { get; set; } = 75;

        public FixedStyle Fixed { get; set; }

        public TreeListOptionsBand OptionsBand { get; } = new TreeListOptionsBand();

        public TreeListBandColumnCollection Columns { get; }
    }
}
