using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor
{
    /// <summary>
    /// A window that shows a generated document in the viewer.
    /// </summary>
    public class PreviewForm : Form
    {
        public PreviewForm(DocumentItem doc)
        {
            Text = doc.Name;
            Width = 900;
            Height = 700;
            PreviewControl preview = new PreviewControl();
            preview.Dock = DockStyle.Fill;
            Controls.Add(preview);
            preview.Document = doc;
        }
    }
}
