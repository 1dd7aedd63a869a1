using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Designer
{
    /// <summary>
    /// A tab of the designer that holds one page of the layout on its sheet.
    /// </summary>
    public class DesignerPage : DevExpress.XtraTab.XtraTabPage
    {
        private PageItem page;

        public DesignerPage(PageItem page)
        {
            this.page = page;
            Sheet sheet = new Sheet();
            sheet.Dock = DockStyle.Fill;
            Controls.Add(sheet);
            sheet.Page = page;
            Text = page.ToString();
        }

        public PageItem Page
        {
            get { return page; }
        }
    }
}
