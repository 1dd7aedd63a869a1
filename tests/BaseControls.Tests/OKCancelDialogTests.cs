using System.Windows.Forms;
using Calculation.BaseControls;
using Xunit;

namespace BaseControls.Tests
{
    // A dialog built like the program's OKCancelDialog subclasses, closed by pressing a bar button.
    public class OKCancelDialogTests
    {
        class PressDialog : OKCancelDialog
        {
            public PressDialog(bool ok)
            {
                Shown += (s, e) => (ok ? okCancelBar.OK : okCancelBar.Cancel).PerformClick();
            }
        }

        [Theory]
        [InlineData(true, DialogResult.OK)]
        [InlineData(false, DialogResult.Cancel)]
        public void ShowDialog_ReturnsResultOfPressedButton(bool ok, DialogResult expected)
        {
            using (PressDialog dialog = new PressDialog(ok))
                Assert.Equal(expected, dialog.ShowDialog());
        }

        [Fact]
        public void Bar_BecomesDefaultButtonsOfItsForm()
        {
            using (PressDialog dialog = new PressDialog(true))
            {
                OKCancelBar bar = null;
                foreach (Control c in dialog.Controls)
                    if (c is OKCancelBar) bar = (OKCancelBar)c;
                Assert.Same(bar.OK, dialog.AcceptButton);
                Assert.Same(bar.Cancel, dialog.CancelButton);
            }
        }
    }
}
