// Stands in for DevExpress.XtraEditors.SplitContainerControl: a WinForms split container whose splitter position is SplitterPosition.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SplitContainerControl : SplitContainer
    {
        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set { SplitterDistance = value; }
        }
    }
}
