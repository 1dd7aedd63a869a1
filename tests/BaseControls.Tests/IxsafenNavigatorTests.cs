using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Controls;
using DevExpress.XtraTab;
using Xunit;

namespace BaseControls.Tests
{
    // A navigator on a shown form (run under Xvfb), pages added as the designer files add them.
    public class IxsafenNavigatorTests : System.IDisposable
    {
        readonly Form form = new Form { Size = new Size(400, 300) };
        readonly IxsafenNavigator navigator = new IxsafenNavigator { Dock = DockStyle.Fill };
        readonly IxsafenTabPage page1 = new IxsafenTabPage { Text = "Свойства", UniqueName = "Props" };
        readonly IxsafenTabPage page2 = new IxsafenTabPage { Text = "Связи", UniqueName = "Links" };
        readonly IxsafenTabPage page3 = new IxsafenTabPage { Text = "История", UniqueName = "History" };
        readonly List<TabPageChangedEventArgs> changes = new List<TabPageChangedEventArgs>();

        public IxsafenNavigatorTests()
        {
            navigator.TabPages.AddRange(new XtraTabPage[] { page1, page2, page3 });
            form.Controls.Add(navigator);
            form.Show();
            navigator.SelectedPageChanged += (s, e) => changes.Add(e);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void SwitchingPage_RaisesSelectedPageChanged()
        {
            Assert.Same(page1, navigator.SelectedPage);
            navigator.SelectedPage = page2;
            Assert.Same(page2, navigator.SelectedPage);
            TabPageChangedEventArgs e = Assert.Single(changes);
            Assert.Same(page1, e.PrevPage);
            Assert.Same(page2, e.Page);
        }

        [Fact]
        public void CancelledSelecting_KeepsPage()
        {
            navigator.Selecting += (s, e) => e.Cancel = e.Page == page3;
            navigator.SelectedPage = page3;
            Assert.Same(page1, navigator.SelectedPage);
            Assert.Empty(changes);
        }

        [Fact]
        public void HiddenPage_KeepsItsPlaceInPages()
        {
            page2.PageVisible = false;
            Assert.Equal(2, ((TabControl)navigator).TabPages.Count);
            page2.PageVisible = true;
            Assert.Same(page2, ((TabControl)navigator).TabPages[1]);
            Assert.Equal(3, navigator.Pages.Count);
        }

        [Fact]
        public void RemovingSelectedPage_SelectsAnotherAndRaisesChange()
        {
            navigator.SelectedPage = page2;
            changes.Clear();
            navigator.Pages.Remove(page2);
            Assert.NotSame(page2, navigator.SelectedPage);
            Assert.Same(page2, Assert.Single(changes).PrevPage);
        }
    }
}
