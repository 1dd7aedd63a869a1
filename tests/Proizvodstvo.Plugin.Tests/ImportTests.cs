using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using OfficeOpenXml;
using Service;
using Xunit;

/// <summary>
/// The production plugin's imports, run by their commands in the client.
/// </summary>
[Collection("production client")]
public class ImportTests : IDisposable
{
    private readonly MainForm form;
    private readonly Part previous;

    public ImportTests(ProductionClientFixture fixture)
    {
        form = fixture.LoggedIn();
        previous = DataSchema.Instance.ActivePart;
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
    }

    // the part that was open before stays open for the other tests of the client
    public void Dispose()
    {
        if (previous != null && previous.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(previous.Id);
    }

    [Fact]
    public void SolidWorksSheetCreatesTheAssemblyAndItsPart()
    {
        string file = Path.Combine(ApplicationOptions.TempPath, "solidworks.xlsx");
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Спецификация");
            object[][] cells =
            {
                new object[] { "Поз.", "Тип", "Art.-/Zeichn.-Nr.", "Benennung", "Кол.", "Weight", "Revision", "EVRARIA-Nr.", "Поверхность", "Длина" },
                new object[] { "0", "1. Сборочная единица", "СБ-100", "Рама", 1, "", "-", "SW-100", "", "" },
                new object[] { "1", "2. Деталь", "Д-101", "Стойка", 4, "", "A", "SW-101", "", "" },
            };
            for (int r = 0; r < cells.Length; r++)
                for (int c = 0; c < cells[r].Length; c++)
                    sheet.Cells[r + 1, c + 1].Value = cells[r][c];
            package.Save();
        }

        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("PImportSolidworks")));

        // the import runs as a task: the assembly is there when its link to the part is
        Row assembly = null;
        DateTime deadline = DateTime.Now.AddSeconds(120);
        while (DateTime.Now < deadline && (assembly == null || assembly.OwnLinks.Count == 0))
        {
            Application.DoEvents();
            Thread.Sleep(200);
            assembly = Query.Create("SELECT * FROM Sb WHERE Article = ?", ObjectType.Object, "SW-100").LoadRows().FirstOrDefault() as Row;
            if (assembly != null)
                assembly = DataSchema.Instance.ActivePart.FindChapter("Sb").LoadObject(assembly.Id, true, ObjectType.Real) as Row;
        }
        Assert.NotNull(assembly);
        Assert.Equal("Рама", assembly["Name"]);
        Assert.Equal("СБ-100", assembly["Description"]);
        Link link = (Link)Assert.Single(assembly.OwnLinks);
        Assert.Equal("1", Convert.ToString(link["Position"]));
        // the sheet has no units column: the link still takes the quantity of its line
        Assert.Equal(4.0, Convert.ToDouble(link["Kolvo"]));
        Row part = Query.Create("SELECT * FROM Det WHERE Article = ?", ObjectType.Object, "SW-101").LoadRows().FirstOrDefault() as Row;
        Assert.Equal(part.ObjectId, link.ChildRowId);
        Assert.Equal("Стойка", part["Name"]);
        Assert.Equal("Д-101 A", part["DescriptionEx"]);
    }
}
