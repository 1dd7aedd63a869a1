// Stands in for DevExpress.XtraTreeList.TreeListOptionsView: display options of a tree list.
using DevExpress.Utils;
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

        public DefaultBoolean ShowBandsMode { get; set; } = DefaultBoolean.Default;

        public bool ShowAutoFilterRow { get; set; }

        public bool AutoWidth { get; set; } = true;

        public bool AllowHtmlDrawHeaders { get; set; }

        public bool AllowBandColumnsMultiRow { get; set; }
    }
}
