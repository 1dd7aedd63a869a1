// Stands in for DevExpress.XtraTreeList.TreeListOptionsView: display options of a tree list.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public bool ShowHorzLines { get; set; } = true;

        public bool ShowVertLines { get; set; } = true;

        public bool ShowRoot { get; set; } = true;

        public bool ShowButtons { get; set; } = true;

        public bool ShowCheckBoxes { get; set; }
    }
}
