using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Xunit;

/// <summary>
/// The parts window's commands against the server, their dialogs answered as a user would.
/// </summary>
[Collection("client")]
public class PartsTests
{
    private readonly MainForm form;

    public PartsTests(ClientFixture fixture)
    {
        form = fixture.LoggedIn();
    }

    private void Run(string command)
    {
        Dialogs.Run(() => form.Execute(form.FindCommand(command)));
    }

    private static Part Find(string caption)
    {
        return DataSchema.Instance.Parts.Cast<Part>().SingleOrDefault(p => p.Caption == caption);
    }

    [Fact]
    public void PartIsAddedEditedOpenedReloadedAndRemoved()
    {
        PartsForm parts = form.PartsForm;
        Dialogs.Answer<PartDialog>(DialogResult.OK, d => { d.Current.Caption = "Склад"; d.Current.Category = "Учёт"; });
        Run("Part_Add");
        Part part = Find("Склад");
        Assert.NotNull(part);

        parts.SelectedPart = part;
        Dialogs.Answer<PartDialog>(DialogResult.OK, d => d.Current.Caption = "Склад 2");
        Run("Part_Edit");
        Run("Part_Reload");
        part = Find("Склад 2");
        Assert.NotNull(part);
        Assert.Equal("Учёт", part.Category);

        parts.SelectedPart = part;
        Run("Part_Open");
        Assert.Equal(part.Id, DataSchema.Instance.ActivePart.Id);
        Run("Part_Close");

        parts.SelectedPart = part;
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("Part_Remove");
        Run("Part_Reload");
        Assert.Null(Find("Склад 2"));
    }

    [Fact]
    public void PartWithoutCategoryIsNotAdded()
    {
        int count = DataSchema.Instance.Parts.Count;
        Dialogs.Answer<PartDialog>(DialogResult.OK, d =>
        {
            d.Current.Caption = "Без категории";
            // the check keeps the dialog open: its error message is answered, then the dialog cancelled
            Dialogs.AnswerMessage(DialogResult.OK);
            Dialogs.Answer<PartDialog>(DialogResult.Cancel);
        });
        Run("Part_Add");
        Assert.Equal(count, DataSchema.Instance.Parts.Count);
    }

    [Fact]
    public void SelectedPartShowsItsDescription()
    {
        PartsForm parts = form.PartsForm;
        Dialogs.Answer<PartDialog>(DialogResult.OK, d => { d.Current.Caption = "Архив"; d.Current.Category = "Учёт"; d.Current.Description = "Документы прошлых лет"; });
        Run("Part_Add");
        Part part = Find("Архив");

        Dialogs.Run(() => parts.SelectedPart = part);
        Assert.Equal("Документы прошлых лет", Dialogs.All(parts).Single(c => c.Name == "lDescription").Text);

        parts.SelectedPart = part;
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("Part_Remove");
    }
}
