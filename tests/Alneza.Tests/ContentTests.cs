using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Calculation.Interfaces;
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
        content = fixture.Explorer();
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

    [Fact]
    public void RemovedElementIsShownInTheRecyclerAndRestoredFromIt()
    {
        Row row = Add("Петров");
        Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.OK);
        Run("RemoveElement");

        form.Execute(form.FindCommand("Options_ShowDeleted"));
        ContentForm recycler = ServiceManager.Instance.AllWindows.OfType<ContentForm>().Single(w => w.RecycleMode);
        Assert.Equal("Корзина", recycler.TabText);
        recycler.SelectedChapter = content.SelectedChapter;
        recycler.ReloadGrid(row.ObjectId);
        Assert.True(recycler.Grid.Selected.Single().Deleted);

        recycler.Execute(form.FindCommand("MainContent_UndoRemove"));
        Assert.Null(recycler.Grid.RowSource.FindByObjectId(row.ObjectId));
        recycler.Close();
        // the explorer's commands, shared with the recycler, stay with the explorer
        Assert.Same(content, form.FindCommand("MainContent_UndoRemove").Manager);
        content.ReloadGrid(row.ObjectId);
        Assert.False(content.Grid.Selected.Single().Deleted);
    }
    // A versionable chapter edited with check-out, made as the configurator makes one; the
    // client then takes the row classes the server rebuilt.
    private void SelectIzdelie()
    {
        Part part = DataSchema.Instance.ActivePart;
        ChapterElement chapter = part.FindChapter("Izdelie") as ChapterElement;
        if (chapter == null)
        {
            chapter = new ChapterElement(part.FindChapter("Main"), "Izdelie", "Изделия");
            chapter.Connector = DatabaseHelper.Connector;
            chapter.InitNew();
            chapter.Part = part;
            chapter.ProductId = Guid.NewGuid();
            chapter.VersionId = Guid.NewGuid();
            chapter.ObjectId = chapter.VersionId;
            chapter.ChapterType = ChapterType.Versionable;
            chapter.ChapterEditMode = EditMode.CheckOut;
            chapter.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
            part.FindChapter("Main").Chapters.Add(chapter);
            chapter.Create();
            IDatabaseConnector connector = DatabaseHelper.Connector;
            connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
            IGetAssembies assemblies = connector.GetService<IGetAssembies>();
            foreach (string name in assemblies.GetDataAssemblies())
                File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
            DataTypes.LoadTypes();
            content.Part = part;
        }
        content.SelectedChapter = chapter;
    }

    private Row Selected()
    {
        return (Row)content.Grid.Selected.Single();
    }

    [Fact]
    public void ElementIsCheckedInCheckedOutAndItsCheckOutUndone()
    {
        SelectIzdelie();
        // a new element is created checked out by its author
        Row row = Add("Стол");
        Assert.Equal(User.CurrentUser.Id, row.UserId);
        Run("App_CheckIn");
        Assert.Equal(0, Selected().UserId);

        Run("App_CheckOut");
        Assert.Equal(User.CurrentUser.Id, Selected().UserId);
        Selected()["Name"] = "Стул";
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_UndoCheckOut");
        Assert.Equal(0, Selected().UserId);
        Assert.Equal("Стол", Selected()["Name"]);
    }
}
