// Stands in for DevExpress.XtraRichEdit.RichEditControl: a WinForms rich text box; ActiveView gives its zoom.
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit
{
    public partial class RichEditControl : RichTextBox
    {
        public RichEditControl()
        {
            ActiveView = new RichEditView(this);
        }

        public RichEditView ActiveView { get; }
    }
}
