using System.Drawing;
using DevExpress.XtraTab;

namespace Calculation.Controls
{
    /// <summary>
    /// Page of an IxsafenNavigator. UniqueName identifies the page independent of its caption;
    /// ToolTipTitle is shown when the pointer rests on the page header.
    /// </summary>
    public class IxsafenTabPage : XtraTabPage
    {
        public string UniqueName { get; set; }

        public string ToolTipTitle
        {
            get { return ToolTipText; }
            set { ToolTipText = value; }
        }

        public Image ImageSmall
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}
