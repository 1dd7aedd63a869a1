using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Service;
using Xunit;

/// <summary>
/// The content explorer of the production part: its element commands on the server's objects.
/// </summary>
[Collection("client")]
public class ContentTests
{
    private readonly MainForm form;
    private readonly ContentForm content;

    public ContentTests(ClientFixture fixture)
    {
        form = fixture.LoggedIn();
        AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        content = (ContentForm)form.GetApplication(typeof(ContentForm));
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
    }

    private void Run(string command)
    {
        content.Execute(form.FindCommand(command));
    }

    private Row Add(string name)
    {
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["Name"] = name);
        Run("AddElement");
        Row row = (Row)content.Grid.Selected[0];
        Assert.Equal(name, row["Name"]);
        return row;
    }

    // One element only: a second one added to a list already shown is not selected yet (see the report).
    [Fact]
    public void ElementIsAddedShownInItsCardAndRemoved()
    {
        Row row = Add("Сидоров");
        Assert.True(row.Id > 0);

        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        Assert.Equal(row.ObjectId, card.CurrentObject.ObjectId);
        Assert.NotNull(card.Card.GetView(0));
        card.Close();

        Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.OK);
        Run("RemoveElement");
        Assert.Null(content.Grid.RowSource.FindByObjectId(row.ObjectId));
        content.ReloadGrid(row.ObjectId);
        Assert.Null(content.Grid.RowSource.FindByObjectId(row.ObjectId));
    }
}
