// Stands in for DevExpress.XtraTreeList.Columns.TreeListOptionsColumn: whether a tree list column can be edited, sorted or moved.
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AllowSort { get; set; } = true;

        public bool AllowMove { get; set; } = true;

        public bool AllowSize { get; set; } = true;

        public bool FixedWidth { get; set; }
    }
}
