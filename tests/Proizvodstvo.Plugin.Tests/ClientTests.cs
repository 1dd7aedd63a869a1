using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Proizvodstvo.Plugin.Client;
using Service;
using Xunit;

// The client tests and the server tests each start VelraTro.exe on port 35800 from this folder: one after the other. A run
// with PRODUCTION_TESTS_PORT set (.ci/run runs a part of the client tests so, from a copy of this folder, beside the rest)
// starts the client tests' server on that port instead, with databases and a mobile server port of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("production client")]
public class ProductionClientCollection : ICollectionFixture<ProductionClientFixture>
{
}

/// <summary>
/// The client with the production plugin against VelraTro.exe with the production server plugin (port 35800, databases
/// velratro_prod*, the mobile server on 35951).
/// </summary>
public class ProductionClientFixture : ClientFixture
{
    private static readonly int ServerPort = int.Parse(Environment.GetEnvironmentVariable("PRODUCTION_TESTS_PORT") ?? "35800");

    public ProductionClientFixture() : base(Prepare(), ServerPort == 35800 ? "velratro_prod" : "velratro_prod_" + ServerPort)
    {
        ApplicationOptions.ProgramPath = Folder + "\\";
    }

    // Before the server starts: the server plugin and its options in Plugins beside VelraTro.exe; the row classes the
    // client takes from the server are found by name, as the program's resolver finds them in its data folder.
    private static int Prepare()
    {
        string plugins = Path.Combine(Folder, "Plugins");
        Directory.CreateDirectory(plugins);
        File.Copy(Path.Combine(Folder, "Proizvodstvo.Plugin.Server.dll"), Path.Combine(plugins, "Proizvodstvo.Plugin.Server.dll"), true);
        File.WriteAllText(Path.Combine(plugins, "Proizvodstvo.Plugin.Server.options"), "PORT=" + (ServerPort + 151) + Environment.NewLine);
        DatabaseHelper.Connector = null;
        logStart = File.Exists(Log) ? new FileInfo(Log).Length : 0;
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            string name = new AssemblyName(e.Name).Name + ".dll";
            return ApplicationOptions.DataPath == null ? null : DBAssemblyLoader.GetAssembly(name, ApplicationOptions.DataPath + name, true);
        };
        return ServerPort;
    }

    private static readonly string Log = Path.Combine(Folder, "Project", "velratro.log");
    private static long logStart;

    // The row classes of the parts, as an earlier session of the client leaves them in its data folder: taken once the
    // server has started its plugins (the server plugin adds the production part's configuration before that).
    protected override void AddPlugins(string folder)
    {
        base.AddPlugins(folder);
        DateTime deadline = DateTime.Now.AddMinutes(8);
        while (!ReadLog().Contains("Запустили сервер"))
        {
            Assert.True(DateTime.Now < deadline, "the server did not start its plugins");
            System.Threading.Thread.Sleep(500);
        }
        DataTypesRegister.RegisterTypes();
        DataSchema.Instance = new DataSchema();
        var connector = new RemoteConnector(null);
        Assert.True(connector.Connect("Admin", AdminPassword, true));
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
    }

    private static string ReadLog()
    {
        using (var stream = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            stream.Position = Math.Min(logStart, stream.Length);
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// Logged in, with the production part open and its row classes from the server.
    /// </summary>
    public Part OpenPart()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
        {
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            if (!reloaded)
            {
                reloaded = true;
                TakeRowClasses(DataSchema.Instance.ActivePart);
                Form.Execute(Form.FindCommand("Part_Close"));
                AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            }
        }
        return DataSchema.Instance.ActivePart;
    }

    /// <summary>
    /// "Сформировать заказы" with the order checked in its dialog (FormDialog); the journal event (SystemEvent_Ok) that the
    /// background task records for it, or null when none came.
    /// </summary>
    public Row FormOrder(Part part, Row zakaz)
    {
        Dialogs.Answer<Calculation.Controls.FormsDesigner.Controls.FormDialog>(DialogResult.OK, d =>
        {
            CheckedListBox list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            list.SetItemChecked(list.Items.IndexOf(list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == zakaz.ObjectId)), true);
        });
        Row formed = null;
        Dialogs.Run(() =>
        {
            Form.Execute(Form.FindCommand("PCreateZakazs"));
            for (int i = 0; i < 300 && formed == null; i++, System.Threading.Thread.Sleep(100))
            {
                Application.DoEvents();
                formed = part.FindChapter("SystemEvent_Ok").GetRows().Cast<Row>().FirstOrDefault(r => (string)r["Text"] == "Сформирован заказ " + zakaz.Caption);
            }
        });
        return formed;
    }

    private bool reloaded;
}

/// <summary>
/// The production client plugin in the running client.
/// </summary>
[Collection("production client")]
public class ClientTests
{
    private readonly ProductionClientFixture fixture;

    public ClientTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private Command Status(string name)
    {
        Command command = fixture.Form.FindCommand(name);
        Assert.NotNull(command);
        command.Manager.Status(command);
        return command;
    }

    [Fact]
    public void PluginLoadsItsCommandsShowInTheProductionPartAndPickersAreSavedInItsOptions()
    {
        ProizvodstvoPlugin plugin = (ProizvodstvoPlugin)Assert.Single(MainForm.Plugins, p => p is ProizvodstvoPlugin);
        fixture.LoggedIn();
        // another part, or none where the database has no other
        Part other = DataSchema.Instance.Parts.Cast<Part>().FirstOrDefault(p => p.Id != SystemConsts.ProizvodstvoPart);
        if (other != null)
            AlnezaClient.OpenPart(other.Id);
        if (DataSchema.Instance.ActivePart?.Id == SystemConsts.ProizvodstvoPart)
            fixture.Form.Execute(fixture.Form.FindCommand("Part_Close"));
        Assert.NotEqual(SystemConsts.ProizvodstvoPart, DataSchema.Instance.ActivePart?.Id);
        Assert.False(Status("POpenChart").Visible);
        Assert.False(Status("PCreateZakazs").Visible);

        Part part = fixture.OpenPart();
        Assert.True(Status("POpenChart").Visible);
        Assert.True(Status("PCreateZakazs").Visible);

        Row uchastok = (Row)part.FindChapter("Uchastok").CreateObject();
        uchastok.Create();
        Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == uchastok.ObjectId);
        });
        Dialogs.Run(() => fixture.Form.SetStatus("Uchastok", "", null, null).PerformClick());
        Assert.Equal(uchastok.ObjectId, plugin.Options.CurrentUchastokId);
        var saved = (ProizvodstvoPluginOptions)BasePluginOptions.Load(plugin);
        Assert.Equal(uchastok.ObjectId, saved.CurrentUchastokId);
    }

    // A department picked in the "..." dialog of a new section's card ("Добавить" of the explorer) is kept in the card
    // and saved.
    [Fact]
    public void LinkPickedInTheCardIsSaved()
    {
        Part part = fixture.OpenPart();
        Row podrazd = SheduleTests.Create("Podrazd", null);
        var content = (Calculation.Forms.ContentForm)fixture.Form.GetApplication(typeof(Calculation.Forms.ContentForm));
        content.SelectedChapter = part.FindChapter("Uchastok");
        Dialogs.Answer<RowDialog>(DialogResult.OK, d =>
        {
            PropertyGrid properties = Dialogs.All(d).OfType<PropertyGrid>().Single();
            GridItem root = properties.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            Func<GridItem, IEnumerable<GridItem>> all = null;
            all = item => new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(all));
            properties.SelectedGridItem = all(root).Single(i => i.PropertyDescriptor?.Name == "Podrazd");
            Dialogs.Answer<LinkDialog>(DialogResult.OK, l =>
            {
                ListBox list = Dialogs.All(l).OfType<ListBox>().Single();
                list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == podrazd.ObjectId);
            });
            Dialogs.All(properties).OfType<Button>().Single(b => b.Visible && b.Parent.GetType().Name == "PropertyGridTextBox").PerformClick();
            Assert.Equal(podrazd.ObjectId, ((Row)((Row)d.CurrentRow)["Podrazd"])?.ObjectId);
        });
        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("AddElement")));

        Row saved = (Row)Query.CreateNormal("SELECT * FROM Uchastok WHERE ObjectId = ?", ((ObjectBase)content.Grid.Selected[0]).ObjectId).LoadRows().First;
        Assert.Equal(podrazd.ObjectId, ((Row)saved["Podrazd"]).ObjectId);
    }

    // A user made in the users window gets his row in the production part's "Пользователи" when the window saves him,
    // named after the master whose UserName he is.
    [Fact]
    public void UserMadeInTheUsersWindowGetsHisRowInThePart()
    {
        Part part = fixture.OpenPart();
        SheduleTests.Create("Master", null, "Name", "Иванов", "UserName", "Мастер");
        Dialogs.Answer<UsersConfig>(DialogResult.OK, d =>
        {
            d.Execute(d.FindCommand("Users_AddGroup"));
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Мастера";
            d.Execute(d.FindCommand("Users_AddUser"));
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Мастер";
        });
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("Users")));

        Row user = part.FindChapter("Users").GetRows().Cast<Row>().Single(r => (string)r["UserName"] == "Мастер");
        Assert.Equal("Иванов", user["Name"]);
    }

    // "Создать связь" in the "Состав" tab of an order's card: the item made there, and the operation made in the item's
    // card, belong to the order (their ParentObjId), by which the schedule reads the order's contents; the order's card
    // opened again shows the item, which its maker holds taken for change, once.
    [Fact]
    public void ObjectsMadeInTheCompositionOfAnOrderBelongToIt()
    {
        fixture.OpenPart();
        Row zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "С-1", "Name", "Заказ из карточки");

        Row izdelie = MadeInComposition(zakaz, "Izdelie");
        Assert.Equal(zakaz.Id, izdelie.ParentObjId);
        Assert.Equal(zakaz.Id, MadeInComposition(izdelie, "Oper").ParentObjId);

        LinkGridTree tree = Composition(zakaz, out CardForm card);
        var items = tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => (tree.GetDataRecordByNode(n) as LinkTemplate)?.ChildChapter.Type == "Izdelie").Nodes;
        Assert.Equal(izdelie.ObjectId, ((Link)tree.GetDataRecordByNode(Assert.Single(items.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>()))).ChildRow.ObjectId);
        card.Close();
    }

    // "Создать связь" in the "Состав" tab of a schedule's card makes a row of "Строки расписания" under the schedule, whose
    // child rows give PShedulle its orders.
    [Fact]
    public void RowMadeInTheCompositionOfAScheduleBelongsToIt()
    {
        fixture.OpenPart();
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Sch1");
        Assert.Equal(schedule.Id, MadeInComposition(schedule, "Schedule_Row").ParentObjId);
    }

    // The templates of the "Состав" tab of an order's card show their chapters' captions (a row without a caption can't
    // be clicked).
    [Fact]
    public void TemplatesOfTheCompositionShowTheirChapters()
    {
        fixture.OpenPart();
        LinkGridTree tree = Composition(SheduleTests.Create("Zakaz", null, "Nomer", "С-2", "Name", "Заказ с составом"), out CardForm card);
        foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in tree.Nodes)
            Assert.Contains(((LinkTemplate)tree.GetDataRecordByNode(node)).ChildChapter.Caption, node.ToString());
        card.Close();
    }

    // A left click on a link's row in the "Состав" tab of an item's card, beside its caption, selects the link, as
    // "Удалить связь" and "Свойства объекта" need.
    [Fact]
    public void LeftClickOnALinkRowOfTheCompositionSelectsIt()
    {
        fixture.OpenPart();
        Row izdelie = SheduleTests.Create("Izdelie", null, "Name", "P1");
        Row made = MadeInComposition(izdelie, "Izdelie");
        LinkGridTree tree = Composition(izdelie, out CardForm card);
        TreeView view = tree.Controls.OfType<TreeView>().Single();
        view.ExpandAll();
        TreeNode row = view.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single();
        var click = new MouseEventArgs(MouseButtons.Left, 1, view.ClientSize.Width - 20, row.Bounds.Y + row.Bounds.Height / 2, 0);
        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { click });
        typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { click });
        Assert.Equal(made.ObjectId, tree.SelectedLink?.ChildRow.ObjectId);
        card.Close();
    }

    // An Integer property typed alone into the "Свойства" tab of an order's card shows "Применить", which saves it.
    [Fact]
    public void IntegerTypedAloneOnThePropertiesTabIsApplied()
    {
        Assert.Equal(80, PriorityApplied(60, grid => Dialogs.Type(grid, "Приоритет", "80")));
    }

    // An Integer property emptied on the "Свойства" tab of an order's card shows "Применить", which saves the 0 it stands for.
    [Fact]
    public void IntegerEmptiedOnThePropertiesTabIsApplied()
    {
        Assert.Equal(0, PriorityApplied(50, grid => Dialogs.Type(grid, "Приоритет", "")));
    }

    // An order of the priority given, its card's "Свойства" grid edited, "Применить" (which must be shown) clicked: the
    // priority stored. The order is deleted after.
    private object PriorityApplied(int priority, Action<PropertyGrid> edit)
    {
        fixture.OpenPart();
        return Applied(SheduleTests.Create("Zakaz", null, "Nomer", "С-3", "Name", "Заказ с приоритетом", "Prioretet", priority), "Prioretet", edit);
    }

    // The row's card, its "Свойства" grid edited, "Применить" (which must be shown) clicked: the field stored. The row is
    // deleted after.
    private static object Applied(Row row, string field, Action<PropertyGrid> edit)
    {
        try
        {
            var card = new CardForm();
            card.CurrentObject = row;
            card.Show();
            card.Card.ShowView(typeof(Calculation.Controls.CardViews.ObjectPropsCardView));
            PropertyGrid grid = ((Calculation.Controls.CardViews.ObjectPropsCardView)card.Card.SelectedView).pgProps;
            edit(grid);
            ToolStripItem apply = Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Применить");
            Assert.True(apply.Available);
            Dialogs.Run(() => apply.PerformClick());
            card.Close();
            return ((Row)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter))[field];
        }
        finally
        {
            row.Delete();
        }
    }

    // The calculator of Приоритет's drop-down: shown, a digit clicked and one typed, Enter gives the field its value.
    [Fact]
    public void IntegerFromTheCalculatorOnThePropertiesTabIsApplied()
    {
        Assert.Equal(75, PriorityApplied(60, grid => Calculate(grid, "Приоритет", "7", Keys.D5, Keys.Enter)));
    }

    // The calculator of a work place's Коэффициент загрузки at 0 shows 0, which "." (the keypad's key) and 5 continue.
    [Fact]
    public void DoubleFromTheCalculatorAtZeroIsApplied()
    {
        fixture.OpenPart();
        Row rabMesto = SheduleTests.Create("RabMesto", null, "Name", "Станок К", "WorkCoef", 0.0);
        Assert.Equal(0.5, Applied(rabMesto, "WorkCoef", grid => Calculate(grid, "Коэффициент загрузки", "0", Keys.Decimal, Keys.D5, Keys.Enter)));
    }

    // A date and time set in the picker of an order's "Закончить до" drop-down, "Закрыть" clicked: the field takes it.
    [Fact]
    public void DateTimeSetInTheDropDownIsApplied()
    {
        fixture.OpenPart();
        var date = new DateTime(2026, 12, 21, 10, 30, 0);
        Row zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "С-4", "Name", "Заказ со сроком");
        Assert.Equal(date, Applied(zakaz, "EndBefore", grid => SetInDropDown<Calculation.Controls.Converters.PropertyDateTimeUI>(grid, "Закончить до", date)));
    }

    // A day set in the picker of a time sheet row's "Дата" drop-down (a Date property): the field takes the day alone.
    [Fact]
    public void DateSetInTheDropDownIsApplied()
    {
        fixture.OpenPart();
        var date = new DateTime(2026, 12, 23, 10, 30, 0);
        Assert.Equal(date.Date, Applied(SheduleTests.Create("TabelRow", null), "Date", grid => SetInDropDown<Calculation.Controls.Converters.PropertyDateUI>(grid, "Дата", date)));
    }

    // The property's drop-down of picker T: its picker set to the date and "Закрыть" clicked.
    private static void SetInDropDown<T>(PropertyGrid grid, string label, DateTime date) where T : UserControl
    {
        InDropDown<T>(grid, label, ui =>
        {
            Dialogs.All(ui).OfType<DateTimePicker>().Single().Value = date;
            Dialogs.All(ui).OfType<Button>().Single(b => b.Text == "Закрыть").PerformClick();
        });
    }

    // The calculator of the property's drop-down: shown, the button clicked and the keys typed; the drop-down must close.
    private static void Calculate(PropertyGrid grid, string label, string button, params Keys[] keys)
    {
        bool shown = false, closed = false;
        InDropDown<Calculation.Controls.Converters.frmCalculator>(grid, label, calculator =>
        {
            shown = calculator.Visible;
            Dialogs.All(calculator).OfType<Button>().Single(b => b.Text == button).PerformClick();
            // Keys as the drop-down's own loop hands them on: to the focused control's window.
            Form dropDown = calculator.FindForm();
            Control focused = Dialogs.All(dropDown).Single(c => c.Focused);
            foreach (Keys key in keys)
                Dialogs.Press(focused, key);
            closed = !dropDown.Visible;
            dropDown.Hide();
        });
        Assert.True(shown && closed);
    }

    // The property's drop-down opened with the grid's button; its control T, once shown, handed to use (within the
    // drop-down's own message loop).
    private static void InDropDown<T>(PropertyGrid grid, string label, Action<T> use) where T : Control
    {
        Dialogs.Select(grid, label);
        // The card's own messages first: the drop-down closes on its window's activation.
        Application.DoEvents();
        EventHandler idle = null;
        idle = (s, e) =>
        {
            T control = Application.OpenForms.Cast<Form>().SelectMany(Dialogs.All).OfType<T>().SingleOrDefault();
            if (control == null)
                return;
            Application.Idle -= idle;
            use(control);
        };
        Application.Idle += idle;
        Dialogs.All(grid).OfType<Button>().Single(b => b.Visible).PerformClick();
    }

    // The row that "Создать связь" makes under the chapter's template in the "Состав" tab of the row's card, as saved.
    private static Row MadeInComposition(Row row, string chapter)
    {
        LinkGridTree tree = Composition(row, out CardForm card);
        var view = (Calculation.Controls.CardViews.LinksCardView)card.Card.SelectedView;
        tree.FocusedNode = tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => (tree.GetDataRecordByNode(n) as LinkTemplate)?.ChildChapter.Type == chapter);
        Guid made = Guid.Empty;
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => made = ((Row)d.CurrentRow).ObjectId);
        Dialogs.Run(() => view.Execute(view.Manager.FindCommand("Links_New")));
        card.Close();
        return (Row)Query.CreateNormal("SELECT * FROM " + chapter + " WHERE ObjectId = ?", made).LoadRows().First;
    }

    // The tree of the "Состав" tab of the row's card, the card shown.
    private static LinkGridTree Composition(Row row, out CardForm card)
    {
        card = new CardForm();
        card.CurrentObject = row;
        card.Show();
        card.Card.ShowView(typeof(Calculation.Controls.CardViews.LinksCardView));
        return Dialogs.All(card.Card.SelectedView).OfType<LinkGridTree>().Single();
    }
}

/// <summary>
/// Removing an order (PRemoveZakaz through ZakazRemover) in the running client.
/// </summary>
[Collection("production client")]
public class ZakazRemoverTests
{
    private readonly ProductionClientFixture fixture;

    public ZakazRemoverTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void RemoveZakazDeletesTheOrderAndTheObjectsReferringToIt()
    {
        Part part = fixture.OpenPart();
        Row zakaz = (Row)part.FindChapter("Zakaz").CreateObject();
        zakaz["Nomer"] = "З-1";
        zakaz["Name"] = "Заказ на удаление";
        zakaz.Create();
        Row oper = (Row)part.FindChapter("Oper").CreateObject();
        oper["Zakaz"] = zakaz;
        oper.Create();

        Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == zakaz.ObjectId);
        });
        Dialogs.AnswerMessage(DialogResult.Yes);
        Dialogs.Answer<ShowApplicabilitiesDialog>(DialogResult.OK, d => Assert.Equal(oper.ObjectId, ((Row)((Row)Assert.Single(d.Objects))["Object"]).ObjectId));
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("PRemoveZakaz")));

        Assert.Null(part.FindChapter("Zakaz").LoadObject(zakaz.ObjectId, true, ObjectType.Real));
        Assert.Null(part.FindChapter("Oper").LoadObject(oper.ObjectId, true, ObjectType.Real));
    }
}
