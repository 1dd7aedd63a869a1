#if !DNXCORE50
using System.Windows.Forms;

namespace Controls.Selections.EditorElement
{
    public partial class SelectionElementControl : UserControl
    {
        public SelectionElementControl()
        {
            InitializeComponent();
        }
    }
}
#endif
