// Stands in for DevExpress.XtraEditors.BaseControl: the base of the editor controls (look and feel, tool tip).
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class BaseControl : Control
    {
        private static readonly ToolTip toolTips = new ToolTip();
        private string toolTip = string.Empty;

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                toolTips.SetToolTip(this, value);
            }
        }
    }
}
