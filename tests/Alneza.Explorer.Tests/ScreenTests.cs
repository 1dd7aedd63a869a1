using System.Linq;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Forms;
using Xunit;

/// <summary>
/// Screens of the client that no command of the program opens (the main window that opened them is not among its files):
/// each is opened on its own, as the main window would, and used.
/// </summary>
[Collection("explorer")]
public class ScreenTests : ExplorerTestBase
{
    public ScreenTests(ExplorerCommandsFixture fixture)
        : base(fixture)
    {
    }

    [Fact]
    public void ScriptCodeIsTypedAndTaken()
    {
        var select = new SelectScriptCodeForm();
        Dialogs.Answer<SelectScriptCodeForm>(DialogResult.OK, d => Dialogs.All(d).OfType<IxsafenTextBox>().Single().Text = "K-12");
        DialogResult result = DialogResult.None;
        Dialogs.Run(() => result = select.ShowDialog());
        Assert.Equal(DialogResult.OK, result);
        Assert.Equal("K-12", select.Code);
    }
}
