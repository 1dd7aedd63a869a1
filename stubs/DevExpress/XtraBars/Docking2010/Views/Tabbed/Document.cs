// Stands in for DevExpress.XtraBars.Docking2010.Views.Tabbed.Document: a document shown as a tab of a tabbed view.
using System.Windows.Forms;
using System.Drawing;

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class Document : BaseDocument
    {
        public Document(DocumentManager manager, Control control)
            : base(manager, control)
        {
        }

        internal TabPage Page { get; set; }

        public DocumentProperties Properties { get; } = new DocumentProperties();

        public string Tooltip
        {
            get { return Page?.ToolTipText; }
            set { if (Page != null) Page.ToolTipText = value; }
        }

        public bool Pinned { get; set; }

        public Image Image { get; set; }
    }
}
