// Stands in for DevExpress.XtraEditors.SplitContainerControl: two panels side by side with a splitter between them, the
// first SplitterPosition wide. Like the DevExpress control it is a panel, not a ContainerControl, so a focused control in
// its panels is the ActiveControl of the window that holds it.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SplitContainerControl : PanelControl
    {
        public SplitContainerControl()
        {
            BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            Controls.Add(Panel2);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(Panel1);
        }

        public Panel Panel1 { get; } = new Panel { Dock = DockStyle.Left };

        public Panel Panel2 { get; } = new Panel { Dock = DockStyle.Fill };

        public int SplitterPosition
        {
            get { return Panel1.Width; }
            set { Panel1.Width = value; }
        }
    }
}
