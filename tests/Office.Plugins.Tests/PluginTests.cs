using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Forms;
using Xunit;

/// <summary>
/// The office plugins as the client loads them from its Plugins folder.
/// </summary>
[Collection("office")]
public class PluginTests
{
    private readonly MainForm form;

    public PluginTests(OfficeFixture fixture)
    {
        form = fixture.Form;
    }

    [Fact]
    public void TheThreePluginsAreLoadedAndListedInThePluginSettings()
    {
        Assert.Equal(new[] { "Excel.Plugin.Client", "Pdf.Plugin.Client", "Word.Plugin.Client" },
            MainForm.Plugins.Select(p => p.GetType().Assembly.GetName().Name).Where(n => n != "Test.Plugin.Client").OrderBy(n => n, System.StringComparer.Ordinal));
        string[] listed = null;
        Dialogs.Answer<PluginsConfig>(DialogResult.Cancel, d =>
            listed = ((DevExpress.XtraEditors.ListBoxControl)d.Controls.Find("listBox", true)[0]).Items.Cast<IxsafenListBoxItem>().Select(i => i.DisplayText).ToArray());
        Dialogs.Run(() => form.Execute(form.FindCommand("PluginsConfig")));
        Assert.Equal(new[] { "Test plugin", "Плагин связи с Excel", "Плагин связи с Word", "Плагин связи с Word" }, listed.OrderBy(n => n, System.StringComparer.Ordinal));
        Assert.NotNull(form.FindCommand("App_ImportExcel"));
    }
}
