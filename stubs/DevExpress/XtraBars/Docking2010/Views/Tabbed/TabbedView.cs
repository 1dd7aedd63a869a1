// Stands in for DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView: shows the documents as the pages of a TabControl filling the manager's container, each tab with a close button.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;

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
            // the tab before a closed selected one is shown (Mono's TabControl shows no page when the selected one goes)
            if (tabs != null && tabs.SelectedTab == d.Page && tabs.TabCount > 1)
                tabs.SelectedIndex = tabs.SelectedIndex > 0 ? tabs.SelectedIndex - 1 : 1;
            tabs?.TabPages.Remove(d.Page);
            if (ActiveDocument == d)
            {
                // the tab shown instead is activated also where the TabControl raised no SelectedIndexChanged (no handle yet)
                ActiveDocument = null;
                Activate(tabs?.SelectedTab?.Tag as Document);
            }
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
            tabs = new TabControl { Dock = DockStyle.Fill, DrawMode = TabDrawMode.OwnerDrawFixed, Padding = new Point(12, 3) };
            tabs.SelectedIndexChanged += (s, e) => Activate(tabs.SelectedTab?.Tag as Document);
            tabs.DrawItem += DrawTab;
            tabs.MouseUp += (s, e) =>
            {
                for (int i = 0; i < tabs.TabCount; i++)
                    if (e.Button == MouseButtons.Left && CloseButton(tabs.GetTabRect(i)).Contains(e.Location))
                    {
                        // a document (a panel docked as one) closes as its panel does: ClosingPanel, ClosedPanel, and leaves the view
                        ClosablePanel(i)?.Close();
                        return;
                    }
            };
            Control host = Manager.Container;
            if (host != null)
            {
                host.Controls.Add(tabs);
                tabs.BringToFront();
            }
        }

        // The caption and, at the tab's right end, the close button.
        private void DrawTab(object sender, DrawItemEventArgs e)
        {
            Rectangle tab = tabs.GetTabRect(e.Index);
            TextRenderer.DrawText(e.Graphics, tabs.TabPages[e.Index].Text, tabs.Font, new Rectangle(tab.X + 4, tab.Y, tab.Width - 20, tab.Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (ClosablePanel(e.Index) != null)
                TextRenderer.DrawText(e.Graphics, "\u00D7", tabs.Font, CloseButton(tab), SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        // The panel of a tab's document when it shows a close button.
        private DockPanel ClosablePanel(int index)
        {
            DockPanel panel = (tabs.TabPages[index].Tag as Document)?.Control as DockPanel;
            return panel != null && panel.Options.ShowCloseButton ? panel : null;
        }

        private static Rectangle CloseButton(Rectangle tab)
        {
            return new Rectangle(tab.Right - 18, tab.Y, 16, tab.Height);
        }

        private void Activate(Document document)
        {
            if (document == null || ActiveDocument == document) return;
            ActiveDocument = document;
            // a document activated deactivates the dock panel entered before
            DockManager dockManager = (document.Control as DockPanel)?.DockManager;
            if (dockManager != null) dockManager.ActivePanel = null;
            Manager.RaiseDocumentActivate(document);
        }
    }
}
