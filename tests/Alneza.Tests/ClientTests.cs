using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Calculation.Interfaces;
using Service;
using Xunit;

/// <summary>
/// The client's main window against the running server: login, parts, the content explorer and plugins.
/// </summary>
[Collection("client")]
public class ClientTests
{
    private readonly MainForm form;

    public ClientTests(ClientFixture fixture)
    {
        form = fixture.LoggedIn();
    }

    [Fact]
    public void AdminIsConnectedAndShownInCaption()
    {
        form.AfterOpenProject();
        Assert.True(DatabaseHelper.Connector.Connected);
        Assert.Equal("Admin", User.CurrentUser.UserCaption);
        Assert.Contains("Admin", form.Text);
        Assert.NotNull(form.PartsForm);
    }

    // The main menu wraps onto more rows when the window is narrower than it: every menu can be opened.
    [Fact]
    public void EveryMainMenuIsInTheWindow()
    {
        form.Show();
        int width = form.Width;
        try
        {
            form.Width = 500;
            Application.DoEvents();
            MenuStrip menu = Dialogs.All(form).OfType<MenuStrip>().Single();
            Assert.All(menu.Items.Cast<ToolStripItem>(), i => Assert.True(i.Placement == ToolStripItemPlacement.Main
                && menu.ClientRectangle.Contains(i.Bounds) && i.Bounds.Bottom <= menu.Parent.Height, i.Text));
        }
        finally
        {
            form.Width = width;
            form.Hide();
        }
    }

    // A menu built anew (here as a command's state changes) leaves no window of its old sub-menus behind.
    [Fact]
    public void RebuiltMenuLeavesNoWindowsBehind()
    {
        MenuStrip menu = Dialogs.All(form).OfType<MenuStrip>().Single();
        var file = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Файл");
        ToolStripDropDown old = file.DropDown;
        Command exit = form.FindCommand("Exit");
        exit.Enabled = false;
        exit.Enabled = true;
        Assert.NotSame(old, ((ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Файл")).DropDown);
        Assert.True(old.IsDisposed);
    }

    [Fact]
    public void WrongPasswordGivesServersMessageAndKeepsTheSession()
    {
        IDatabaseConnector connected = DatabaseHelper.Connector;
        Exception error = Assert.ThrowsAny<Exception>(() => form.OpenProject("Admin", "wrong", false));
        Assert.Contains("Неверный пароль", error.ToString());
        Assert.Same(connected, DatabaseHelper.Connector);
    }

    [Fact]
    public void PartOpensInContentExplorerAndCloses()
    {
        // the explorer's tests leave their part open
        if (DataSchema.Instance.ActivePart != null)
            form.Execute(form.FindCommand("Part_Close"));
        AlnezaClient.OpenPart(2);
        Assert.Equal(2, DataSchema.Instance.ActivePart.Id);
        Assert.IsType<ContentForm>(form.GetApplication(typeof(ContentForm)));
        Assert.Contains(DataSchema.Instance.ActivePart.Caption, form.Text);
        // the session's part on the server, in which form scripts run there
        Assert.Equal(2, ((RemoteConnector)DataSchema.Instance.Connector).ConnectorData.CurrentPart.Id);

        form.Execute(form.FindCommand("Part_Close"));
        Assert.Null(DataSchema.Instance.ActivePart);
        Assert.Null(form.GetApplication(typeof(ContentForm)));
    }

    [Fact]
    public void ConfiguratorOpensOnTheActivePart()
    {
        if (DataSchema.Instance.ActivePart == null)
            AlnezaClient.OpenPart(2);
        Dialogs.Run(() => form.Execute(form.FindCommand("Confige")));
        ConfiguratorForm configurator = Dialogs.All(form).OfType<ConfiguratorForm>().Single();
        Assert.Same(DataSchema.Instance.ActivePart, configurator.Part);
        configurator.Close();
    }

    [Fact]
    public void ErrorDialogShowsTheMessageAndItsButtonClosesIt()
    {
        string text = null;
        DialogResult pressed = DialogResult.None;
        Dialogs.Answer<CommonErrorDialog>(DialogResult.OK, d =>
        {
            text = Dialogs.All(d).OfType<TextBox>().Single().Text;
            Dialogs.All(d).OfType<Button>().Single(b => b.Visible && b.DialogResult == DialogResult.OK).PerformClick();
            pressed = d.DialogResult;
        });
        Dialogs.Run(() => new InvalidOperationException("Сбой в окне").Show());
        Assert.Contains("Сбой в окне", text);
        Assert.Equal(DialogResult.OK, pressed);

        // Program.Main reports a failed start (e.g. the auto-updater not found) before the main window exists.
        ServiceManager manager = ServiceManager.Instance;
        ServiceManager.Instance = null;
        Dialogs.Answer<CommonErrorDialog>(DialogResult.OK, d => text = Dialogs.All(d).OfType<TextBox>().Single().Text);
        try
        {
            Dialogs.Run(() => new System.ComponentModel.Win32Exception(2, "Не найден AlnezaAutoUpdater.exe").Show());
        }
        finally
        {
            ServiceManager.Instance = manager;
        }
        Assert.Contains("Не найден AlnezaAutoUpdater.exe", text);
    }

    // A missing assembly is taken from the data folder only among the parts' row classes (Part_<id>.dll) kept there.
    [Fact]
    public void MissingAssemblyIsResolvedOnlyFromThePartsRowClasses()
    {
        File.Copy(typeof(Part).Assembly.Location, ApplicationOptions.DataPath + "Extra.dll", true);
        MethodInfo resolve = typeof(MainForm).Assembly.GetType("Calculation.Program").GetMethod("CurrentDomain_AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.NotNull(resolve.Invoke(null, new object[] { null, new ResolveEventArgs("Part_" + SystemConsts.ProizvodstvoPart) }));
        Assert.Null(resolve.Invoke(null, new object[] { null, new ResolveEventArgs("Extra") }));
    }

    [Fact]
    public void PluginIsLoadedListedAndToldOfTheOpenProject()
    {
        IPlugin plugin = Assert.Single(MainForm.Plugins);
        Assert.Equal("Test plugin", plugin.PluginName);
        form.AfterOpenProject();
        Assert.Contains("Init;AfterOpenProject;", (string)plugin.GetType().GetField("Calls").GetValue(null));
        using (PluginsConfig config = new PluginsConfig())
            Assert.Equal(1, ((DevExpress.XtraEditors.ListBoxControl)config.Controls.Find("listBox", true)[0]).Items.Count);
    }
}
