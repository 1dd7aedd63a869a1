using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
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
        string file = Path.Combine(Path.GetTempPath(), "office-" + Guid.NewGuid().ToString("N") + ".xlsx");
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Лист1");
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.Cells[r + 1, c + 1].Value = rows[r][c];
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

    // The import dialog as a user fills it: the data type, the file, then for each column of the sheet the property
    // it goes to, the property of the linked type that finds the link, and whether it is the key.
    private void Import(string file, params string[][] columns)
    {
        Dialogs.AnswerFile(file);
        Dialogs.Answer<OKCancelDialog>(DialogResult.OK, d =>
        {
            Dialogs.All(d).OfType<SelectChapterEditor>().Single().SelectedChapter = fixture.Goods;
            IxsafenTextBox name = Dialogs.All(d).OfType<IxsafenTextBox>().Single(t => t.Name == "bName");
            name.PerformClick(name.Properties.Buttons[0]);
            DBObjectList mapping = Dialogs.All(d).OfType<IxsafenDataGridView>().Single().RowSource;
            for (int i = 0; i < columns.Length; i++)
            {
                Row row = (Row)mapping[i];
                row["Properties"] = columns[i][0];
                row["Properties1"] = columns[i][1];
                row["Key"] = columns[i][2] == "key";
            }
        });
        Dialogs.Run(() => form.Execute(form.FindCommand("App_ImportExcel")));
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

        Import(file, new[] { "Код", "", "key" }, new[] { "Наименование", "", "" }, new[] { "Единица", "Наименование", "" });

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
}
