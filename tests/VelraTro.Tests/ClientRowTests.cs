using System;
using System.IO;
using System.Linq;
using Calculation.Database;
using Calculation.Interfaces;
using MySqlConnector;
using Service;
using Xunit;

/// <summary>
/// Rows made, changed and read by a client connector: the client takes the server's row classes
/// (Part_&lt;id&gt;.dll) as its start-up does, then works on the part's chapters.
/// </summary>
[Collection("VelraTro server")]
public class ClientRowTests
{
    private readonly ServerFixture server;

    public ClientRowTests(ServerFixture server)
    {
        this.server = server;
        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = ServerFixture.Port;
        DataTypesRegister.RegisterTypes();
    }

    /// <summary>
    /// Connects as Admin, loads the parts and the row classes the server built for them.
    /// </summary>
    public static RemoteConnector OpenClient()
    {
        DataSchema.Instance = new DataSchema();
        RemoteConnector connector = new RemoteConnector(null);
        Assert.True(connector.Connect("Admin", "<default-admin-password>", true));
        DataSchema.Instance.Connector = connector;
        DatabaseHelper.Connector = connector;
        DataSchema.Instance.Load();

        string dataPath = Path.Combine(Path.GetTempPath(), "velratro-client-data") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dataPath);
        ApplicationOptions.DataPath = dataPath;
        ReloadRowClasses(connector);
        return connector;
    }

    /// <summary>
    /// Takes the row classes the server built (again, after a configuration change).
    /// </summary>
    public static void ReloadRowClasses(RemoteConnector connector)
    {
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
    }

    /// <summary>
    /// A chapter made in the client's configuration, as the configurator makes one: its
    /// properties, saved, then the server is told to update the tables and row classes.
    /// </summary>
    public static ChapterElement CreateChapter(RemoteConnector connector, Part part, string type, string caption, ChapterType chapterType)
    {
        ChapterElement chapter = part.FindChapter(type) as ChapterElement;
        if (chapter != null)
            return chapter;
        chapter = new ChapterElement(part.FindChapter("Main"), type, caption);
        chapter.Connector = connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = Guid.NewGuid();
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        chapter.ChapterType = chapterType;
        chapter.ChapterEditMode = EditMode.CheckOut;
        chapter.OptimizationOptions.CanLock = true;
        chapter.Properties.Add(new PropertyTemplate("Nomer", "Номер") { Type = PropertyType.String });
        chapter.Properties.Add(new PropertyTemplate("Summa", "Сумма") { Type = PropertyType.Double, DigitsCount = 2 });
        chapter.Properties.Add(new PropertyTemplate("Data", "Дата") { Type = PropertyType.DateTime });
        chapter.Properties.Add(new PropertyTemplate("Kolvo", "Количество") { Type = PropertyType.Integer });
        part.FindChapter("Main").Chapters.Add(chapter);
        chapter.Create();
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        ReloadRowClasses(connector);
        return chapter;
    }

    private static Part PartOf()
    {
        Part part = DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart) as Part;
        part.Load();
        return part;
    }

    [Fact]
    public void RowCreatedByAClientIsSavedAndReadBack()
    {
        RemoteConnector client = OpenClient();
        Part part = PartOf();
        Row row = part.FindChapter(GuidHelper.Sotrudnik).CreateObject() as Row;
        Assert.NotNull(row);
        row["Name"] = "Иванов";
        row.Create();
        Assert.True(row.Id > 0);

        row["Profession"] = "Токарь";
        Assert.True(row.Save());

        using (MySqlConnection connection = ServerFixture.Open("velratro_test"))
            Assert.Equal("Токарь", new MySqlCommand("SELECT Profession FROM CH_2_Sotrudnik WHERE Id = " + row.Id, connection).ExecuteScalar());

        Row loaded = client.LoadObject(row.ObjectId, null, true, row.Chapter) as Row;
        Assert.Equal("Иванов", loaded["Name"]);
        Assert.Equal("Токарь", loaded["Profession"]);

        // another connection finds the row by a property value (a property condition on MariaDB)
        RemoteConnector other = new RemoteConnector(null);
        Assert.True(other.Connect("Admin", "<default-admin-password>", true));
        Query query = new Query(new[] { new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, part.Id) },
            new[] { new PropertyCondition("Profession", part.Id, new[] { "Sotrudnik" }, LogicalOperators.NONE, RelationalOperators.Equal, PropertyType.String, "Токарь") },
            null, ObjectType.Normal);
        query.ChapterGuid = GuidHelper.Sotrudnik;
        query.PartId = part.Id;
        ObjectBaseList found = other.LoadRows(query);
        Assert.Single(found);
        Assert.Equal(row.ObjectId, found[0].ObjectId);
    }

    [Fact]
    public void ChapterMadeByAClientGetsItsTableAndVersionedRows()
    {
        RemoteConnector client = OpenClient();
        Part part = PartOf();
        ChapterElement chapter = CreateChapter(client, part, "Izdelie", "Изделия", ChapterType.Versionable);
        Assert.Equal(1L, ServerFixture.Scalar("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = 'velratro_test' AND TABLE_NAME = 'CH_2_Izdelie' AND COLUMN_NAME = 'Summa'"));

        Row row = chapter.CreateObject() as Row;
        row["Nomer"] = "И-1";
        row["Summa"] = 12.5;
        row.Create();
        // another connection reads it back into the class of the rebuilt Part_2
        RemoteConnector other = new RemoteConnector(null);
        Assert.True(other.Connect("Admin", "<default-admin-password>", true));
        Assert.Equal("И-1", (other.LoadObject(row.ObjectId, null, true, chapter) as Row)["Nomer"]);

        Assert.True(row.CheckOut());
        row["Summa"] = 20.0;
        Assert.True(row.Save());
        Assert.True(row.CheckIn(true));

        ObjectBase version = row.CreateVersion();
        Assert.Equal(row.ProductId, version.ProductId);
        Assert.NotEqual(row.ObjectId, version.ObjectId);

        // the row's history, kept by the server, lists its creation
        System.Data.DataTable history = client.GetService<IHistory>().GetHistory(row.ObjectId);
        Assert.Contains(history.Rows.Cast<System.Data.DataRow>(), r => string.Join(" ", r.ItemArray).Contains("Создание объекта"));

        Assert.True(client.LockRow(row));
        Assert.True(client.UnLockRow(row));

        Assert.True(row.Delete());
        Assert.Equal(1L, ServerFixture.Scalar("SELECT COUNT(*) FROM CH_2_Izdelie WHERE ObjectId = '" + row.ObjectId + "'", "velratro_test_recycler"));
        Assert.NotNull(client.UndoDelete(row, new ObjectCreateOptions()));
        Assert.Equal(20.0, Convert.ToDouble(ServerFixture.Scalar("SELECT Summa FROM CH_2_Izdelie WHERE ObjectId = '" + row.ObjectId + "'")));
    }

    /// <summary>
    /// A script of the configuration (a form row of the scripts chapter, found by its name) run
    /// on the server for a form of the client, which gets the method's result; one method takes
    /// a row of a chapter added after the server started.
    /// </summary>
    [Fact]
    public void ScriptMethodRunsOnTheServer()
    {
        RemoteConnector client = OpenClient();
        client.CurrentPart = PartOf(); // the opened part, in which the server runs the script
        DataForm script = client.CurrentPart.FindChapter(GuidHelper.ScriptForms).CreateObject() as DataForm;
        script.Name = "ServerCalc";
        script.DesignScriptBody = System.Text.Encoding.Unicode.GetBytes("namespace scriptNamespace { public class Script1 : " +
            "Calculation.Controls.FormsDesigner.Controls.FormUserControl { public int Sum(int a, int b) { return a + b; } " +
            "public object Nomer(Calculation.Database.Row row) { return row[\"Nomer\"]; } } }");
        script.Create();

        var form = new Calculation.Controls.FormsDesigner.Controls.FormUserControl { DataFormName = "ServerCalc", Connector = client };
        Assert.Equal(5, form.ExecuteMethodServer("Sum", new object[] { 2, 3 }));

        Row row = CreateChapter(client, client.CurrentPart, "Izdelie", "Изделия", ChapterType.Versionable).CreateObject() as Row;
        row["Nomer"] = "И-2";
        row.Create();
        Assert.Equal("И-2", form.ExecuteMethodServer("Nomer", new object[] { row }));
    }

    /// <summary>
    /// A server script that is no form (no connector to take) runs as well.
    /// </summary>
    [Fact]
    public void PlainScriptMethodRunsOnTheServer()
    {
        RemoteConnector client = OpenClient();
        client.CurrentPart = PartOf();
        DataForm script = client.CurrentPart.FindChapter(GuidHelper.ScriptForms).CreateObject() as DataForm;
        script.Name = "PlainCalc";
        script.DesignScriptBody = System.Text.Encoding.Unicode.GetBytes("namespace scriptNamespace { public class Script1 : " +
            "Interfaces.IScript, Interfaces.IScript2 { public string DataFormName { get; set; } " +
            "public void Execute(params object[] values) { } public string GetBarCode(object row) { return null; } " +
            "public object CheckBarCode(string barcode) { return null; } public bool HasMethod(string name) { return name == \"Twice\"; } " +
            "public object ExecuteMethodServer(string name, params object[] p) { return null; } " +
            "public object ExecuteMethod(string name, params object[] p) { return (int)p[0] * 2; } } }");
        script.Create();

        Assert.Equal(42, client.GetService<IClientServerScriptService>().ExecuteMethod("PlainCalc", "Twice", new object[] { 21 }));
    }

    /// <summary>
    /// Unlicensed (no licence file), the server keeps at most the rows its check allows in
    /// chapter "Zakaz": once it holds more than 10, the next one is refused.
    /// </summary>
    [Fact]
    public void UnlicensedServerRefusesOrdersBeyondTen()
    {
        RemoteConnector client = OpenClient();
        Part part = PartOf();
        ChapterElement zakaz = CreateChapter(client, part, "Zakaz", "Заказы", ChapterType.NonVersionable);
        while (Convert.ToInt32(ServerFixture.Scalar("SELECT COUNT(*) FROM CH_2_Zakaz")) <= 10)
            zakaz.CreateObject().Create();

        Exception refused = Assert.ThrowsAny<Exception>(() => zakaz.CreateObject().Create());
        Assert.Contains("Не активирована лицензия", refused.ToString());
        Assert.Equal(11L, ServerFixture.Scalar("SELECT COUNT(*) FROM CH_2_Zakaz"));
    }

    [Fact]
    public void LinkBetweenRowsIsSavedAndSeenByAnotherConnection()
    {
        RemoteConnector client = OpenClient();
        Part part = PartOf();
        ChapterElement orders = CreateChapter(client, part, "Naryad", "Наряды", ChapterType.NonVersionable);
        if (orders.ConsistedChapters.FindByChildChapterId(GuidHelper.Sotrudnik, true) == null)
        {
            LinkTemplate template = new LinkTemplate();
            template.ChildChapterId = GuidHelper.Sotrudnik;
            orders.ConsistedChapters.Add(template);
            orders.IsChanged = true;
            orders.Save();
            client.GetService<IConfigChanged>().ReloadConfig(part.Id);
            ReloadRowClasses(client);
        }
        Row order = orders.CreateObject() as Row;
        order["Nomer"] = "Н-1";
        order.Create();
        Row worker = part.FindChapter(GuidHelper.Sotrudnik).CreateObject() as Row;
        worker["Name"] = "Петров";
        worker.Create();

        // links of a row are changed while it is checked out
        Assert.True(order.CheckOut());
        Link link = order.AddLink(worker);
        Assert.True(client.SaveLink(link));
        Assert.True(order.CheckIn(false));

        RemoteConnector other = new RemoteConnector(null);
        Assert.True(other.Connect("Admin", "<default-admin-password>", true));
        LinkList links = other.LoadLinks(order.Id, Guid.Empty, orders, 0, ObjectType.Normal);
        Assert.Contains(links.Cast<BaseLink>(), l => l.ChildRowId == worker.ObjectId);
    }

    /// <summary>
    /// A read-only "BarCode" property is numbered by the server when its row is created, and the
    /// session's bar-code service numbers it anew; each code is kept in Alneza_BarCodes.
    /// </summary>
    [Fact]
    public void BarCodeOfARowIsNumberedByTheServer()
    {
        RemoteConnector client = OpenClient();
        Part part = PartOf();
        ChapterElement workers = part.FindChapter(GuidHelper.Sotrudnik) as ChapterElement;
        if (workers.Properties.FindPropertyTemplate("BarCode") == null)
        {
            workers.Properties.Add(new PropertyTemplate("BarCode", "Штрихкод") { Type = PropertyType.String, ReadOnly = true });
            workers.IsChanged = true;
            workers.Save();
            client.GetService<IConfigChanged>().ReloadConfig(part.Id);
            ReloadRowClasses(client);
        }
        // the code is written while the save goes on to the data collectors on the same connection
        Row row = null;
        for (int i = 0; i < 10; i++)
        {
            row = workers.CreateObject() as Row;
            row.Create();
        }
        string code = Convert.ToString((client.LoadObject(row.ObjectId, null, true, workers) as Row)["BarCode"]);
        // the server writes the code on a thread of its own
        string sql = "SELECT Code FROM Alneza_BarCodes WHERE ObjectId = '" + row.ObjectId + "'";
        Func<string, bool> stored = value => { for (int i = 0; i < 50 && !value.Equals(ServerFixture.Scalar(sql)); i++) System.Threading.Thread.Sleep(100); return value.Equals(ServerFixture.Scalar(sql)); };
        Assert.True(stored(code));

        string next = client.GetService<Calculation.Database.Interfaces.IBarCodeNumberService>().SaveBarCode(row, true, true);
        Assert.Equal(long.Parse(code) + 1, long.Parse(next));
        Assert.True(stored(next));
    }

    /// <summary>
    /// The bytes of a file property go to the server's file service and come back from it.
    /// </summary>
    [Fact]
    public void FilePropertyBytesAreStoredAndReadBackThroughTheServer()
    {
        RemoteConnector client = OpenClient();
        Row row = PartOf().FindChapter(GuidHelper.Sotrudnik).CreateObject() as Row;
        row.Create();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes("скан паспорта");
        FilePathProperty file = new FilePathProperty { Name = "Document.Scan", Parent = row };
        file.SaveFile(new MemoryStream(bytes));

        FilePathProperty loaded = client.LoadProperty(row, "Document.Scan", ObjectType.Normal) as FilePathProperty;
        Assert.Equal(bytes, loaded.LoadFile().ToArray());
    }
}
