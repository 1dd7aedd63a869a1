using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Forms.Import;
using Calculation.Service;
using Service;
using Xunit;

/// <summary>
/// A package (a DObject tree file) imported into rows through the import window, with a handler registered as a plugin
/// registers its own.
/// </summary>
[Collection("screens")]
public class ImportTests
{
    private readonly MainForm form;

    public ImportTests(ScreensFixture fixture)
    {
        form = fixture.Opened();
    }

    // The handler of packages of type "Test": their objects of type Sotrudnik become employees.
    private class EmployeesImport : DObjectImportBase
    {
        public EmployeesImport()
        {
            var rule = new GetObjectRule("Sotrudnik") { PropFindKeys = new[] { new PropertyRule("Name", "Name") } };
            rule.PropRules.Add(new PropertyRule("Name", "Name"));
            Add(rule);
        }

        // No change log: the part has no register Reg_ImportPropertiesChanges.
        public override void CreateLogRow(DBObject obj, string oldValue, string newValue, string propName, string comment, LogRowType logRowType)
        {
        }

        public override bool CanImport(Row row, DObject obj)
        {
            return Convert.ToString(obj.GetValue("FileType")) == "Test";
        }
    }

    // Stands for the database's script form DObjectImportBase.Script, which has nothing to add here.
    private class ImportScript : global::Interfaces.IScript, global::Interfaces.IScript2
    {
        public string DataFormName { get; set; }
        public object ExecuteMethod(string name, params object[] parameters) { return null; }
        public object ExecuteMethodServer(string name, params object[] parameters) { throw new NotSupportedException(); }
        public bool HasMethod(string name) { return false; }
        public void Execute(params object[] values) { }
        public string GetBarCode(object row) { return null; }
        public dynamic CheckBarCode(string barcode) { return null; }
    }

    [Fact]
    public void PackageFileBecomesRows()
    {
        dynamic package = new DObject();
        package.FileType = "Test";
        foreach (string name in new[] { "Импорт Первый", "Импорт Второй" })
        {
            dynamic employee = package.AddChild();
            employee.ObjectType = "Sotrudnik";
            employee.Name = name;
        }
        string file = ApplicationOptions.TempPath + "package" + DObject.Extension;
        ((DObject)package).Save(file);
        DObjectHelper.Instance.AddEditor(typeof(EmployeesImport), new EmployeesImport());
        DatabaseHelper.Connector.ConnectorData.ScriptManager.AddScript("DObjectImportBase.Script", new ImportScript());

        var employees = (Chapter)DataSchema.Instance.ActivePart.FindChapter("Sotrudnik");
        Row last = null;
        Dialogs.Run(() =>
        {
            DObjectImportForm window = DObjectImportForm.Execute(DObject.Load(file), null, true);
            window.Import(false);
            for (int i = 0; i < 100 && last == null; i++, Thread.Sleep(100))
            {
                Application.DoEvents();
                last = employees.GetLastRow("Name", "Импорт Второй", DateTime.Now.AddDays(1)) as Row;
            }
        });
        Assert.NotNull(last);
        Assert.NotNull(employees.GetLastRow("Name", "Импорт Первый", DateTime.Now.AddDays(1)));
    }
}
