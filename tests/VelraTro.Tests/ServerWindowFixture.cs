using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation.Database;
using CalculationServer;
using DevExpress.XtraEditors;
using Calculation.Interfaces;
using Service;

/// <summary>
/// VelraTro.exe with its window, run by its own Main inside the test process, in an application domain of
/// its own (the server's statics stay apart from the client's) on the database velratro_test_window and
/// port 34800, with a test server plugin in its Plugins folder. Clients connect from a second domain.
/// </summary>
public class ServerWindowFixture : IDisposable
{
    public const int Port = 34800;
    public readonly string Directory;
    public readonly ServerWindow Window;
    private readonly AppDomain serverDomain;
    private readonly AppDomain clientDomain;

    /// <summary>
    /// The Admin's password as the client sends it; changed by the settings' Apply.
    /// </summary>
    public string AdminPassword = "<default-admin-password>";
    public bool AdminPasswordIsMD5 = true;

    public ServerWindowFixture()
    {
        ServerFixture.ResetDatabase("velratro_test_window");
        ServerFixture.ResetDatabase("velratro_test_window_recycler");
        Directory = ServerFixture.CopyProgram("velratro-window-domain", Port);
        string config = Path.Combine(Directory, "VelraTro.exe.config");
        var doc = new System.Xml.XmlDocument();
        doc.Load(config);
        ServerFixture.Set(doc, "DatabaseName", "velratro_test_window");
        ServerFixture.Set(doc, "RecycleDatabaseName", "velratro_test_window_recycler");
        ServerFixture.Set(doc, "Port", Port.ToString());
        doc.Save(config);

        CompilePlugin(Path.Combine(Directory, "Plugins", "Test.Server.dll"));

        var setup = new AppDomainSetup { ApplicationBase = Directory, ConfigurationFile = config };
        serverDomain = AppDomain.CreateDomain("VelraTro window", null, setup);
        clientDomain = AppDomain.CreateDomain("VelraTro window client", null, setup);
        Window = (ServerWindow)serverDomain.CreateInstanceAndUnwrap(typeof(ServerWindow).Assembly.FullName, typeof(ServerWindow).FullName);
        Window.Start();
        DateTime deadline = DateTime.Now.AddSeconds(180);
        while (!ServerFixture.PortOpen(Port + 101) || !Window.Shown)
        {
            if (Window.Error != null || DateTime.Now > deadline)
                throw new Exception("VelraTro.exe did not start: " + Window.Error);
            Thread.Sleep(500);
        }
    }

    /// <summary>
    /// A client connection (RemoteConnector) made in the clients' domain; null when it is refused.
    /// </summary>
    public WindowClient Connect(out string error)
    {
        return Connect(AdminPassword, AdminPasswordIsMD5, out error);
    }

    public WindowClient Connect(string password, bool md5, out string error)
    {
        var client = (WindowClient)clientDomain.CreateInstanceAndUnwrap(typeof(WindowClient).Assembly.FullName, typeof(WindowClient).FullName);
        error = client.Connect(password, md5);
        return error == null ? client : null;
    }

    // A server plugin that tells whether the program called its InitPlugin.
    private static void CompilePlugin(string file)
    {
        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(file));
        string source = @"
public class TestServerPlugin : Calculation.Interfaces.IServerPlugin
{
    public bool Initialized;
    public void InitPlugin() { Initialized = true; }
    public override string ToString() { return ""TestServerPlugin "" + Initialized; }
}";
        var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { typeof(IServerPlugin).Assembly.Location }, file);
        var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
        if (results.Errors.HasErrors)
            throw new Exception(results.Errors[0].ToString());
    }

    public void Dispose()
    {
        Window.Close();
    }
}

/// <summary>
/// Drives the server window in the server's domain the way its user does: pages, fields, buttons.
/// </summary>
public class ServerWindow : MarshalByRefObject
{
    private Thread thread;
    public string Error;

    public override object InitializeLifetimeService()
    {
        return null;
    }

    private static CalculationServerForm Form
    {
        get { return Application.OpenForms.OfType<CalculationServerForm>().FirstOrDefault(); }
    }

    /// <summary>
    /// The window exists; its Init (database, remoting host) runs on the window's thread before any call below.
    /// </summary>
    public bool Shown
    {
        get
        {
            CalculationServerForm form = Form;
            return form != null && form.IsHandleCreated;
        }
    }

    public void Start()
    {
        thread = new Thread(() =>
        {
            try
            {
                typeof(CalculationServerForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
    }

    private static T On<T>(Func<CalculationServerForm, T> action)
    {
        CalculationServerForm form = Form;
        return (T)form.Invoke(new Func<T>(() => action(form)));
    }

    private static Control Find(Control parent, string name)
    {
        return parent.Controls.Find(name, true)[0];
    }

    private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
    {
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    private static void ShowPage(CalculationServerForm form, string page)
    {
        ((TabControl)Find(form, "alnezaNavigator1")).SelectedTab = (TabPage)Find(form, page);
    }

    /// <summary>
    /// The user names the connections page lists, after "Обновить".
    /// </summary>
    public string[] Connections()
    {
        return On(form =>
        {
            ShowPage(form, "pConnections");
            ((Button)Find(form, "bUpdate")).PerformClick();
            return ((DataGridView)Find(form, "Grid")).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["cName"].Value)).ToArray();
        });
    }

    /// <summary>
    /// Selects the last connection and presses "Закрыть"; returns the sessions the server still keeps.
    /// </summary>
    public int CloseLastConnection()
    {
        return On(form =>
        {
            ShowPage(form, "pConnections");
            DataGridView grid = (DataGridView)Find(form, "Grid");
            grid.ClearSelection();
            grid.Rows[grid.Rows.Count - 1].Selected = true;
            ((Button)Find(form, "bClose")).PerformClick();
            return ServerConnector.Instance.Connectors.Count;
        });
    }

    /// <summary>
    /// Fills the settings page and presses "Применить".
    /// </summary>
    public void Apply(string password, string dbUser, string dbPassword, string port)
    {
        On(form =>
        {
            ShowPage(form, "pOptions");
            Find(form, "tPassword").Text = password;
            Find(form, "tDBName").Text = dbUser;
            Find(form, "tDBPassword").Text = dbPassword;
            Find(form, "tPort").Text = port;
            ((Button)Find(form, "bApply")).PerformClick();
            return true;
        });
    }

    /// <summary>
    /// Sets the "Режим отладки" box; returns the program's debug mode after it.
    /// </summary>
    public bool SetDebugMode(bool on)
    {
        return On(form =>
        {
            ShowPage(form, "pOptions");
            ((CheckEdit)Find(form, "bDebugMode")).Checked = on;
            return ApplicationOptions.DebugMode;
        });
    }

    /// <summary>
    /// Presses "Обновить конфигурацию".
    /// </summary>
    public void UpdateConfiguration()
    {
        On(form =>
        {
            ShowPage(form, "pOptions");
            ((Button)Find(form, "bUpdateConfig")).PerformClick();
            return true;
        });
    }

    /// <summary>
    /// Presses a button of the settings page; a modal window it opens is handed to answer, which
    /// closes it. Returns the caption of that window, or null when none opened.
    /// </summary>
    private static string Press(string button, Action<Form> answer)
    {
        return On(form =>
        {
            ShowPage(form, "pOptions");
            string shown = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
                if (open == null)
                    return;
                timer.Stop();
                shown = open.Text;
                answer(open);
            };
            timer.Start();
            ((Button)Find(form, button)).PerformClick();
            timer.Dispose();
            return shown;
        });
    }

    /// <summary>
    /// A new employee row of the Proizvodstvo part written into a briefcase file by the code's own
    /// exporter, then deleted.
    /// </summary>
    public void ExportEmployee(string name, string file)
    {
        On(form =>
        {
            Part part = (Part)DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart);
            Row row = (Row)part.FindChapter(GuidHelper.Sotrudnik).CreateObject();
            row["Name"] = name;
            row.Create();
            new Calculation.Controls.Service.ObjectsIEManager().Export(file, new DBObjectList { row });
            return DataSchema.Instance.Connector.DeleteObject(row);
        });
    }

    /// <summary>
    /// Presses "Импортировать данные" and picks the file in the file dialog as its user does.
    /// </summary>
    public void Import(string file)
    {
        Press("bClear", dialog =>
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            ((Button)dialog.AcceptButton).PerformClick();
        });
    }

    /// <summary>
    /// A new employee row of the Proizvodstvo part, a backup with it (into the default folder, as the backup service
    /// makes it), then the row deleted; returns the backup's file.
    /// </summary>
    public string BackUpEmployeeAndDelete(string name)
    {
        return On(form =>
        {
            Part part = (Part)DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart);
            Row row = (Row)part.FindChapter(GuidHelper.Sotrudnik).CreateObject();
            row["Name"] = name;
            row.Create();
            string file = DataSchema.Instance.Connector.GetService<IBackUpService>().BackUp(true, false, false);
            DataSchema.Instance.Connector.DeleteObject(row);
            return file;
        });
    }

    /// <summary>
    /// Presses "Восстановить базу данных", types the file into its window and presses "Восстановить"; returns the
    /// caption of the window shown after it (with the text of an error).
    /// </summary>
    public string Restore(string file)
    {
        return On(form =>
        {
            ShowPage(form, "pOptions");
            string shown = null;
            bool picked = false;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (open is RestoreDatabaseForm && !picked)
                {
                    picked = true;
                    Find(open, "ptbDBFIle").Text = file;
                    ((Button)Find(open, "pbRestore")).PerformClick();
                }
                else if (open != null && !(open is RestoreDatabaseForm))
                {
                    shown = open.Text + string.Concat(All(open).OfType<TextBox>().Select(t => ": " + t.Text));
                    open.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            ((Button)Find(form, "pbRestoreDB")).PerformClick();
            timer.Dispose();
            return shown;
        });
    }

    /// <summary>
    /// Presses "Сжать базу данных"; returns the caption of the error message it shows, or null.
    /// </summary>
    public string Shrink()
    {
        return Press("bShrink", dialog => dialog.DialogResult = DialogResult.OK);
    }

    /// <summary>
    /// A link template Sotrudnik -> Sotrudnik without properties handed to DBUpdaterService.SetLinksNotAbstract,
    /// first as it is made, then made abstract; returns its type after each call.
    /// </summary>
    public LinkTemplateType[] SetLinksNotAbstract()
    {
        return On(form =>
        {
            Part part = (Part)DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart);
            var template = new LinkTemplate { ChildChapterId = GuidHelper.Sotrudnik };
            ((ChapterElement)part.FindChapter(GuidHelper.Sotrudnik)).ConsistedChapters.Add(template);
            var service = new CalculationServer.Services.DBUpdaterService { Connector = (LocalConnector)DataSchema.Instance.Connector };
            service.SetLinksNotAbstract(part.Id, "Sotrudnik", "Sotrudnik");
            LinkTemplateType first = template.LinkTemplateType;
            template.LinkTemplateType = LinkTemplateType.Abstract;
            service.SetLinksNotAbstract(part.Id, "Sotrudnik", "Sotrudnik");
            return new[] { first, template.LinkTemplateType };
        });
    }

    /// <summary>
    /// The server plugins the window's server loaded.
    /// </summary>
    public string[] Plugins()
    {
        return CalculationServerForm.Plugins.Select(p => p.ToString()).ToArray();
    }

    /// <summary>
    /// Clicks an item of the tray icon's menu by its caption; returns whether the window is visible after it.
    /// </summary>
    public bool TrayMenu(string caption)
    {
        return On(form =>
        {
            var menu = (ContextMenuStrip)typeof(CalculationServerForm).GetField("contextMenuStrip1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            menu.Items.Cast<ToolStripItem>().First(i => i.Text == caption).PerformClick();
            return form.Visible && form.ShowInTaskbar;
        });
    }

    /// <summary>
    /// Marks every session as last used the given minutes ago and runs the idle check the server's
    /// timer runs; returns the sessions left and whether the dropped ones lost their database connection.
    /// </summary>
    public int CheckIdle(int minutes, out bool droppedDisconnected)
    {
        var infos = ServerConnector.Instance.Connectors.Values.ToList();
        foreach (ConnectorInfo info in infos)
            info.LastUseTime = DateTime.Now.AddMinutes(-minutes);
        ServerConnector.Instance.CheckConnectors();
        droppedDisconnected = infos.Where(i => !ServerConnector.Instance.Connectors.Values.Contains(i)).All(i => !i.Connector.Connected);
        return ServerConnector.Instance.Connectors.Count;
    }

    public void Close()
    {
        CalculationServerForm form = Form;
        if (form != null)
            form.CloseServer();
        thread.Join(30000);
    }
}

/// <summary>
/// A client connector in the clients' domain.
/// </summary>
public class WindowClient : MarshalByRefObject
{
    private RemoteConnector connector;

    public override object InitializeLifetimeService()
    {
        return null;
    }

    /// <summary>
    /// Connects as Admin; returns null, or the refusal.
    /// </summary>
    public string Connect(string password, bool md5)
    {
        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = ServerWindowFixture.Port;
        DataTypesRegister.RegisterTypes();
        DataSchema.Instance = new DataSchema();
        connector = new RemoteConnector(null);
        try
        {
            return connector.Connect("Admin", password, md5) ? null : "not connected";
        }
        catch (Exception ex)
        {
            return ex.ToString();
        }
    }
}
