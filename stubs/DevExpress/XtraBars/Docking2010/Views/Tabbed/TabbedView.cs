// Stands in for DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView: shows the documents as the pages of a TabControl filling the manager's container.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class TabbedView : BaseView
    {
        private TabControl tabs;

        internal override BaseDocument AddDocument(Control control)
        {
            EnsureTabs();
            Document document = new Document(Manager, control);
            TabPage page = new TabPage(control.Text) { Tag = document };
            control.TextChanged += (s, e) => page.Text = control.Text;
            control.Parent?.Controls.Remove(control);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            document.Page = page;
            Documents.Add(document);
            tabs.TabPages.Add(page);
            ShowDocument(document);
            return document;
        }

        internal override void RemoveDocument(BaseDocument document)
        {
            Document d = document as Document;
            if (d == null || !Documents.Remove(d)) return;
            tabs?.TabPages.Remove(d.Page);
            if (ActiveDocument == d) ActiveDocument = null;
            if (tabs != null && tabs.TabPages.Count == 0) tabs.Visible = false;
        }

        internal override void ShowDocument(BaseDocument document)
        {
            Document d = document as Document;
            if (d == null || tabs == null) return;
            tabs.Visible = true;
            // a document shown comes in front of a dock panel that fills the same room
            if (Manager.Container?.Dock == DockStyle.Fill) Manager.Container.BringToFront();
            tabs.SelectedTab = d.Page;
            Activate(d);
        }

        private void EnsureTabs()
        {
            if (tabs != null) return;
            tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.SelectedIndexChanged += (s, e) => Activate(tabs.SelectedTab?.Tag as Document);
            Control host = Manager.Container;
            if (host != null)
            {
                host.Controls.Add(tabs);
                tabs.BringToFront();
            }
        }

        private void Activate(Document document)
        {
            if (document == null || ActiveDocument == document) return;
            ActiveDocument = document;
            Manager.RaiseDocumentActivate(document);
        }
    }
}
