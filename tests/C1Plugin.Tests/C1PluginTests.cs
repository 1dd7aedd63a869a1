using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Plugin;
using Calculation;
using Calculation.Database.Interfaces;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Calculation.Interfaces;
using Service;
using Xunit;

/// <summary>
/// The 1C plugin as the running client loads it: its commands, its connector and its options.
/// </summary>
[Collection("c1")]
public class C1PluginTests
{
    private readonly MainForm form;

    public C1PluginTests(C1Fixture fixture)
    {
        form = fixture.LoggedIn();
    }

    [Fact]
    public void PluginRegistersConnectorAndCommandsAndSavesEditedOptions()
    {
        C1Plugin plugin = Assert.Single(MainForm.Plugins.OfType<C1Plugin>());
        Assert.Same(plugin, C1Plugin.Instance);
        Assert.IsType<C1Connector>(ServiceProvider.GetService(typeof(IERPConnector)));
        // the menu's id is written with a Cyrillic С
        foreach (string name in new[] { "1СPlugin", "1C_TestImport", "1C_Chapter", "1C_Refresh", "1C_ImportForm", "1CDisconnect" })
            Assert.Same(plugin, form.FindCommand(name).Manager);

        Dialogs.Answer<PluginsConfig>(DialogResult.OK, f =>
        {
            var list = (DevExpress.XtraEditors.ListBoxControl)f.Controls.Find("listBox", true)[0];
            list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => ((IxsafenListBoxItem)i).Object == plugin);
            var options = (C1Options)((Calculation.BaseControls.BasePropertyGrid)f.Controls.Find("pGrid", true)[0]).SelectedObject;
            options.ConnectType = C1ConnectType.Web;
            options.UserPassword = "secret";
        });
        Dialogs.Run(() => new PluginsConfig().ShowDialog());

        Assert.Contains("<ConnectType>1</ConnectType>", File.ReadAllText(ApplicationOptions.DataPath + "C1Plugin.pcfg"));
        var saved = (C1Options)BasePluginOptions.Load(plugin);
        Assert.Equal(C1ConnectType.Web, saved.ConnectType);
        Assert.Equal("secret", saved.UserPassword);
    }

    // The pickers of "Обновление цен из 1С" and of the explorer's "Создать новую версию", as the commands open them: their
    // calendars take the menu font, in which Mono's drop-down calendar draws its days (in the picker's own, none).
    [Fact]
    public void DateDialogsCalendarsDrawTheirDays()
    {
        var fonts = new List<Font>();
        Dialogs.Answer<C1SelectDateDialog>(DialogResult.Cancel, f => fonts.AddRange(Dialogs.All(f).OfType<DateTimePicker>().Select(p => p.CalendarFont)));
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_Refresh")));
        if (DataSchema.Instance.ActivePart == null)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        var content = (ContentForm)form.GetApplication(typeof(ContentForm));
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["Name"] = "Петров");
        Dialogs.Answer<CreateVersionDialog>(DialogResult.Cancel, f => fonts.AddRange(Dialogs.All(f).OfType<DateTimePicker>().Select(p => p.CalendarFont)));
        Dialogs.Run(() =>
        {
            content.Execute(form.FindCommand("AddElement"));
            content.Execute(form.FindCommand("MainContent_NewVersion"));
        });
        Assert.Equal(3, fonts.Count);
        Assert.All(fonts, f => Assert.Equal(SystemFonts.MenuFont, f));
    }
}
