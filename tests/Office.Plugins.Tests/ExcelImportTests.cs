using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Service;
using OfficeOpenXml;
using Xunit;

/// <summary>
/// "Импорт из Excel (Общий)" of the Excel plugin from the File - Import menu, on workbooks made for each test.
/// </summary>
[Collection("office")]
public class ExcelImportTests
{
    private readonly OfficeFixture fixture;
    private readonly MainForm form;

    public ExcelImportTests(OfficeFixture fixture)
    {
        this.fixture = fixture;
        form = fixture.Form;
    }

    // A workbook of one sheet with these rows, the first one the header.
    private static string Workbook(params object[][] rows)
    {
        return Workbook(new Dictionary<string, object[][]> { { "Лист1", rows } });
    }

    private static string Workbook(Dictionary<string, object[][]> sheets)
    {
        string file = Path.Combine(Path.GetTempPath(), "office-" + Guid.NewGuid().ToString("N") + ".xlsx");
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            foreach (KeyValuePair<string, object[][]> rows in sheets)
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(rows.Key);
                for (int r = 0; r < rows.Value.Length; r++)
                    for (int c = 0; c < rows.Value[r].Length; c++)
                        sheet.Cells[r + 1, c + 1].Value = rows.Value[r][c];
            }
            package.Save();
        }
        return file;
    }

    private Row NewRow(ChapterElement chapter, string property, object value)
    {
        Row row = (Row)chapter.CreateObject();
        row.CreationTime = Service.IxsafenDateTime.CurrentTime;
        row[property] = value;
        row.Save(false);
        return row;
    }

    private static Row Find(ChapterElement chapter, string property, object value)
    {
        return chapter.GetLastRow(property, value, Service.IxsafenDateTime.MaxTime) as Row;
    }

    // The import dialog as a user fills it: the data type, the file, then in the mapping grid as the window shows it,
    // in the row of each column of the sheet (its header, the property it goes to, the property of the linked type that
    // finds the link, "key"), the properties picked with the cells' buttons and the key's check box ticked.
    private void Import(string file, params string[][] columns)
    {
        Import(fixture.Goods, file, columns);
    }

    private void Import(ChapterElement chapter, string file, params string[][] columns)
    {
        Import(chapter, file, null, columns);
    }

    // ..., then the windows that its OK brings, answered as given.
    private void Import(ChapterElement chapter, string file, Action then, params string[][] columns)
    {
        Dialogs.AnswerFile(file);
        Dialogs.Answer<OKCancelDialog>(DialogResult.OK, d =>
        {
            Dialogs.All(d).OfType<SelectChapterEditor>().Single().SelectedChapter = chapter;
            IxsafenTextBox name = Dialogs.All(d).OfType<IxsafenTextBox>().Single(t => t.Name == "bName");
            name.PerformClick(name.Properties.Buttons[0]);
            IxsafenDataGridView grid = Dialogs.All(d).OfType<IxsafenDataGridView>().Single();
            foreach (string[] column in columns)
            {
                Pick(grid, column[0], "Свойства раздела", column[1]);
                Pick(grid, column[0], "Свойства раздела для свойства ссылки", column[2]);
                if (column[3] == "key")
                {
                    ((DevExpress.XtraEditors.CheckEdit)Edit(grid, column[0], "Ключевое поле")).Checked = true;
                    grid.Grid.ColumnView.PostEditor();
                }
            }
            then?.Invoke();
        });
        Dialogs.Run(() => form.Execute(form.FindCommand("App_ImportExcel")));
    }

    // The editor a click opens in the grid as painted, in the row of the sheet's column of that header, under the caption.
    private static DevExpress.XtraEditors.BaseEdit Edit(IxsafenDataGridView grid, string header, string caption)
    {
        DataGridView shown = Dialogs.All(grid).OfType<DataGridView>().Single();
        shown.Refresh();
        Func<string, int> column = c => shown.Columns.Cast<DataGridViewColumn>().Single(x => x.HeaderText == c).Index;
        shown.CurrentCell = shown.Rows.Cast<DataGridViewRow>()
            .Single(r => ((string)r.Cells[column("Excel")].FormattedValue).EndsWith(" (" + header + ")")).Cells[column(caption)];
        grid.Grid.ColumnView.ShowEditor();
        return grid.Grid.ColumnView.ActiveEditor;
    }

    // A property picked with the cell's button, in the dialog of the properties of the chapter.
    private static void Pick(IxsafenDataGridView grid, string header, string caption, string property)
    {
        if (property == "")
            return;
        var edit = Dialogs.All(Edit(grid, header, caption)).OfType<DevExpress.XtraEditors.ButtonEdit>()
            .Single(b => !(b is DevExpress.XtraEditors.ComboBoxEdit));
        Dialogs.Answer<Controls.Dialogs.SelectPropertyDialog>(DialogResult.OK, p =>
        {
            CustomTreeView tree = Dialogs.All(p).OfType<CustomTreeView>().Single();
            tree.SelectedNode = tree.Nodes.Cast<IxsafenTreeNode>().SelectMany(n => n.Nodes.Cast<IxsafenTreeNode>()).First(n => n.Text == property);
        });
        edit.PerformClick(edit.Properties.Buttons[0]);
        grid.Grid.ColumnView.PostEditor();
    }

    [Fact]
    public void RowsAreCreatedOrUpdatedByTheirKeyAndLinkedToFoundOrNewRows()
    {
        Row existing = NewRow(fixture.Goods, "Code", "A1");
        Row piece = NewRow(fixture.Units, "Name", "шт");
        string file = Workbook(
            new object[] { "Код", "Наименование", "Единица" },
            new object[] { "A1", "Болт", "шт" },
            new object[] { "B2", "Гайка", "кг" },
            new object[] { null, "Шайба", "шт" });

        Import(file, new[] { "Код", "Код", "", "key" }, new[] { "Наименование", "Наименование", "", "" },
            new[] { "Единица", "Единица", "Наименование", "" });

        Row updated = Find(fixture.Goods, "Code", "A1");
        Assert.Equal(existing.ObjectId, updated.ObjectId);
        Assert.Equal("Болт", updated["Name"]);
        Assert.Equal(piece.ObjectId, ((ObjectBase)updated["Unit"]).ObjectId);
        Row created = Find(fixture.Goods, "Code", "B2");
        Assert.Equal("Гайка", created["Name"]);
        Row kg = Find(fixture.Units, "Name", "кг");
        Assert.Equal(kg.ObjectId, ((ObjectBase)created["Unit"]).ObjectId);
        // the row without a key is left out
        Assert.Null(Find(fixture.Goods, "Name", "Шайба"));
    }

    // A column without a header, and one whose header repeats another, keep the places of the columns after them.
    [Fact]
    public void ColumnsAfterABlankOrRepeatedHeaderKeepTheirValues()
    {
        string file = Workbook(new object[] { "Код", null, "Наименование", "Код" }, new object[] { "C1", "лишнее", "Гайка", "C2" });

        Import(file, new[] { "Код", "Код", "", "key" }, new[] { "Наименование", "Наименование", "", "" });

        Assert.Equal("Гайка", Find(fixture.Goods, "Code", "C1")["Name"]);
    }

    // A chapter edited in the base (the default, as the employees'): its rows are updated without a check-out
    [Fact]
    public void RowsOfAChapterEditedInTheBaseAreUpdatedByTheirKey()
    {
        Row metre = NewRow(fixture.Units, "Name", "м");
        string file = Workbook(new object[] { "Наименование", "Код" }, new object[] { "м", "M1" });

        Import(fixture.Units, file, new[] { "Наименование", "Наименование", "", "key" }, new[] { "Код", "Код", "", "" });

        Row updated = Find(fixture.Units, "Name", "м");
        Assert.Equal(metre.ObjectId, updated.ObjectId);
        Assert.Equal("M1", updated["Code"]);
    }

    // The code's message comes before the dialog closes; the dialog stays open with its mapping, and the client goes on.
    [Fact]
    public void WithoutAKeyColumnTheImportIsRefusedAndTheClientStaysUsable()
    {
        string file = Workbook(new object[] { "Код", "Наименование" }, new object[] { "K1", "Без ключа" });

        string warning = null;
        Import(fixture.Goods, file, () =>
        {
            Dialogs.AnswerMessage(DialogResult.OK, text => warning = text);
            Dialogs.Answer<OKCancelDialog>(DialogResult.Cancel);
        }, new[] { "Код", "Код", "", "" }, new[] { "Наименование", "Наименование", "", "" });

        Assert.StartsWith("Ключевое поле не выбрано", warning);
        Assert.Null(Find(fixture.Goods, "Code", "K1"));
        Application.DoEvents();
        Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible && f.Modal);
        Assert.True(form.Enabled);
        Import(file, new[] { "Код", "Код", "", "key" }, new[] { "Наименование", "Наименование", "", "" });
        Assert.Equal("Без ключа", Find(fixture.Goods, "Code", "K1")["Name"]);
    }

    // A chapter script as the configurator gives one: it takes over the import and is handed every sheet.
    private class ImportScript : Interfaces.IScript, Interfaces.IScript2
    {
        public List<DataTable> Tables;
        public ObjectBaseList Objects;

        public string DataFormName { get; set; }

        public bool HasMethod(string name)
        {
            return name == "CanImportFromExcel" || name == "ExcelHasHeaders" || name == "ImportFromExcel";
        }

        public object ExecuteMethod(string name, params object[] parameters)
        {
            if (name == "ExcelHasHeaders")
                return (string)parameters[0] == "Шапка";
            if (name == "ImportFromExcel")
            {
                Tables = (List<DataTable>)parameters[0];
                Objects = (ObjectBaseList)parameters[1];
            }
            return true;
        }

        public object ExecuteMethodServer(string name, params object[] parameters) { throw new NotSupportedException(); }
        public void Execute(params object[] values) { }
        public string GetBarCode(object row) { return null; }
        public dynamic CheckBarCode(string barcode) { return null; }
    }

    [Fact]
    public void AChapterScriptWithImportFromExcelGetsEverySheetAsATable()
    {
        string file = Workbook(new Dictionary<string, object[][]>
        {
            { "Шапка", new[] { new object[] { "Код", "Наименование" }, new object[] { "S1", "Винт" }, new object[] { "S2", "Шуруп" } } },
            { "Данные", new[] { new object[] { "S3", "Гвоздь" } } },
        });
        var script = new ImportScript();
        Calculation.Database.Service.ScriptManager scripts = DatabaseHelper.Connector.ConnectorData.ScriptManager;
        scripts.AddScript("ExcelGoodsImport", script);
        fixture.Goods.ScriptName = "ExcelGoodsImport";
        scripts.ResetForms();
        try
        {
            var content = (ContentForm)form.GetApplication(typeof(ContentForm));
            content.SelectedChapter = fixture.Goods;
            ServiceManager.Instance.ActivateDocument(content);
            Dialogs.AnswerFile(file);
            Dialogs.Run(() => form.Execute(form.FindCommand("App_ImportExcel")));
        }
        finally
        {
            fixture.Goods.ScriptName = "";
            scripts.ResetForms();
        }

        Assert.Equal(2, script.Tables.Count);
        Assert.Equal(new[] { "Код", "Наименование" }, script.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(new object[] { "S2", "Шуруп" }, script.Tables[0].Rows[1].ItemArray);
        Assert.Equal("Column 1", script.Tables[1].Columns[0].ColumnName);
        Assert.Equal(new object[] { "S3", "Гвоздь" }, script.Tables[1].Rows[0].ItemArray);
        Assert.NotNull(script.Objects);
    }
}
