// Stands in for DevExpress.XtraTab.XtraTabPage: a WinForms tab page; PageVisible hides it from its tab control and shows it again in place.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        private bool pageVisible = true;
        private Image image;

        public XtraTabPage()
        {
            Appearance.PageClient.Changed += (s, e) => Appearance.PageClient.ApplyTo(this);
        }

        public PageAppearance Appearance { get; } = new PageAppearance();

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                XtraTabControl owner = TabControl;
                if (owner != null) owner.UpdatePageImage(this);
            }
        }

        public XtraTabControl TabControl { get; internal set; }

        public bool PageVisible
        {
            get { return pageVisible; }
            set
            {
                if (pageVisible == value) return;
                pageVisible = value;
                if (TabControl != null) TabControl.UpdatePageVisibility(this);
            }
        }
    }
}
