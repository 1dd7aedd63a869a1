using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Forms.Import;
using Calculation.Service;
using OfficeOpenXml;
using Service;
using Xunit;

/// <summary>
/// The imports of compositions that the production plugin's handler of design data (DObjectImportFromCADToPr) writes into
/// rows: a Braverio sheet, a design composition and a technology composition, each run by its command in the client.
/// </summary>
[Collection("production client")]
public class CompositionImportTests : IDisposable
{
    private readonly MainForm form;
    private readonly Part previous;

    public CompositionImportTests(ProductionClientFixture fixture)
    {
        form = fixture.LoggedIn();
        previous = DataSchema.Instance.ActivePart;
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
    }

    public void Dispose()
    {
        if (previous != null && previous.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(previous.Id);
    }

    // The row of the chapter with the value, once the import (a task) has linked it to its children.
    private static Row Linked(string chapter, string description, string property = "Description")
    {
        Row row = null;
        DateTime deadline = DateTime.Now.AddSeconds(120);
        while (DateTime.Now < deadline && (row == null || row.OwnLinks.Count == 0))
        {
            Application.DoEvents();
            Thread.Sleep(200);
            row = Query.Create("SELECT * FROM " + chapter + " WHERE " + property + " = ?", ObjectType.Object, description).LoadRows().FirstOrDefault() as Row;
            if (row != null)
                row = DataSchema.Instance.ActivePart.FindChapter(chapter).LoadObject(row.Id, true, ObjectType.Real) as Row;
        }
        Assert.NotNull(row);
        return row;
    }

    private static DObjectImportForm[] Windows()
    {
        return Dialogs.All(Calculation.Controls.ServiceManager.Instance.MainForm).OfType<DObjectImportForm>().ToArray();
    }

    // A Braverio sheet of these rows (under its header) is imported through the command; the sheet's tree is shown in the
    // import window, which imports it.
    private void ImportBraverioSheet(params object[][] rows)
    {
        string file = Path.Combine(ApplicationOptions.TempPath, "braverio.xlsx");
        File.Delete(file);
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Спецификация");
            object[][] cells = new[] { new object[] { "N", "Раздел спецификации", "Обозначение", "Наименование", "Количество" } }.Concat(rows).ToArray();
            for (int r = 0; r < cells.Length; r++)
                for (int c = 0; c < cells[r].Length; c++)
                    sheet.Cells[r + 1, c + 1].Value = cells[r][c];
            package.Save();
        }
        DObjectImportForm[] before = Windows();
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("PImportBraverio")));
        Windows().Except(before).Single().Import(false);
    }

    [Fact]
    public void BraverioSheetCreatesTheAssemblyAndItsPart()
    {
        ImportBraverioSheet(
            new object[] { "1", "Сборочные единицы", "СБ-200", "Рама", "1" },
            new object[] { "1.1", "Детали", "Д-201", "Стойка", "4 шт" });
        Row assembly = Linked("Sb", "СБ-200");
        Assert.Equal("Рама", assembly["Name"]);
        Link link = (Link)Assert.Single(assembly.OwnLinks);
        Assert.Equal(4.0, link["Kolvo"]);
        Row part = Query.Create("SELECT * FROM Det WHERE Description = ?", ObjectType.Object, "Д-201").LoadRows().FirstOrDefault() as Row;
        Assert.Equal(part.ObjectId, link.ChildRowId);
        Assert.Equal("Стойка", part["Name"]);
    }

    // Positions written with commas ("1,1,1") find their parents as dotted ones do.
    [Fact]
    public void BraverioSheetWithCommasInPositionsCreatesTheNestedPart()
    {
        ImportBraverioSheet(
            new object[] { "1", "Сборочные единицы", "СБ-210", "Рама", "1" },
            new object[] { "1,1", "Сборочные единицы", "СБ-211", "Опора", "2" },
            new object[] { "1,1,1", "Детали", "Д-212", "Стойка", "3" });
        Link link = (Link)Assert.Single(Linked("Sb", "СБ-211").OwnLinks);
        Row part = Query.Create("SELECT * FROM Det WHERE Description = ?", ObjectType.Object, "Д-212").LoadRows().FirstOrDefault() as Row;
        Assert.Equal(part.ObjectId, link.ChildRowId);
    }

    [Fact]
    public void DesignCompositionCreatesTheAssemblyAndItsPart()
    {
        dynamic package = new DObject();
        dynamic assembly = package.AddChild();
        assembly.ObjectType = "Sb";
        assembly.Description = "СБ-300";
        assembly.Name = "Тележка";
        dynamic axle = assembly.AddChild();
        axle.ObjectType = "Det";
        axle.Description = "Д-301";
        axle.Name = "Ось";
        axle.Kolvo = 2.0;
        axle.Position = "3";
        string file = Path.Combine(ApplicationOptions.TempPath, "constr." + DObject.Extension);
        ((DObject)package).Save(file);
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("PImportConstr")));

        Row row = Linked("Sb", "СБ-300");
        Assert.Equal("Тележка", row["Name"]);
        Link link = (Link)Assert.Single(row.OwnLinks);
        Assert.Equal(2.0, link["Kolvo"]);
        Assert.Equal("3", link["Position"]);
        Row part = Query.Create("SELECT * FROM Det WHERE Description = ?", ObjectType.Object, "Д-301").LoadRows().FirstOrDefault() as Row;
        Assert.Equal(part.ObjectId, link.ChildRowId);
    }

    [Fact]
    public void TechnologyCompositionCreatesTheRouteAndItsOperation()
    {
        dynamic package = new DObject();
        dynamic shaft = package.AddChild();
        shaft.ObjectType = "Det";
        shaft.Description = "Д-401";
        shaft.Name = "Вал";
        dynamic route = shaft.AddChild();
        route.ObjectType = "TechMarshrut";
        route.Code = "ТМ-401";
        route.Name = "Маршрут вала";
        dynamic oper = route.AddChild();
        oper.ObjectType = "Oper";
        oper.Name = "Токарная";
        oper.NomerOper = 5;
        dynamic place = oper.AddChild();
        place.ObjectType = "RabMesto";
        place.Code = "RM-401";
        place.Name = "Токарный станок";
        place.TPz = 5.0;
        place.TSh = 2.0;
        string file = Path.Combine(ApplicationOptions.TempPath, "tech." + DObject.Extension);
        ((DObject)package).Save(file);
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("PImportTech")));

        Row item = Linked("Det", "Д-401");
        Row marshrut = Linked("TechMarshrut", "ТМ-401", "Code");
        Assert.Equal(marshrut.ObjectId, ((Link)Assert.Single(item.OwnLinks)).ChildRowId);
        // the route holds the operation, whose type and work place the import made
        Assert.Single(marshrut.OwnLinks);
        Assert.NotNull(Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Object, "Токарная").LoadRows().FirstOrDefault());
        Row workPlace = Query.Create("SELECT * FROM RabMesto WHERE Code = ?", ObjectType.Object, "RM-401").LoadRows().FirstOrDefault() as Row;
        Assert.Equal("Токарный станок", workPlace["Name"]);
    }
}
