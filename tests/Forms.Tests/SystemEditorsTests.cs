using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.FormsDesigner.SystemControls;
using Calculation.Database;
using Service;
using Xunit;

[Collection("forms")]
public class SystemEditorsTests
{
    private readonly FormsFixture fixture;

    public SystemEditorsTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    // A row of each system chapter opens in its system editor in the card; a text typed into the editor's first text field
    // is saved by OK.
    [Theory]
    [InlineData("Status", typeof(StatusEditor), "Status_Caption")]
    [InlineData("StatusSchema", typeof(StatusSchemaEditor), "Schema_Name")]
    [InlineData("DataCollector", typeof(DataCollectorEditor), "Name")]
    [InlineData("SystemNotification", typeof(EventEditor), "Name")]
    [InlineData("Toolbars", typeof(ToolBarEditor), "ToolBar_Name")]
    [InlineData("Commands", typeof(CommandEditor), "Command_Caption")]
    [InlineData("Permissions", typeof(PermissionEditor), "Permission_Caption")]
    [InlineData("Tasks", typeof(TaskEditor), "Task_Name")]
    [InlineData("Docs", typeof(DocumentEditor), "DocCaption")]
    [InlineData("Forms", typeof(FormControlEditor), "FormCaption")]
    [InlineData("CalcFormulas", typeof(FormulaFormControlEditor), "FormCaption")]
    public void SystemEditorOpensForARowOfItsChapterAndSavesATypedChange(string chapterType, Type editorType, string propName)
    {
        fixture.Explorer();
        BaseChapter chapter = DataSchema.Instance.ActivePart.Config.AllChapters.GetAllChapters().Cast<BaseChapter>().Single(c => c.Type == chapterType);
        ObjectBase row = (ObjectBase)chapter.CreateObject();
        row.Create();
        // forms are edited checked out
        bool checkOut = row.CanCheckOut();
        if (checkOut)
            row.CheckOut();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            card.CurrentObj = row;
            var output = new FormDialogTests.Output();
            ServiceProvider.AddService(typeof(Interfaces.IOutput), output);
            card.ShowView(typeof(FormCardView));
            ServiceProvider.AddService(typeof(Interfaces.IOutput), null);
            Assert.True(output.Lines.Count == 0, string.Join("\n", output.Lines));
            FormUserControl editor = ((FormCardView)card.SelectedView).FormControl;
            Assert.IsType(editorType, editor);
            FormTextBox field = Dialogs.All(editor).OfType<FormTextBox>().Single(f => f.PropName == propName);
            // typed and OK pressed: the focus leaves the field, which posts its text
            field.TextBox.Focus();
            field.TextBox.Text = "Проверка";
            Button ok = Dialogs.All(card.SelectedView).OfType<Calculation.BaseControls.OKCancelBar>().Single().OK;
            ok.Focus();
            Assert.True(ok.Enabled);
            ServiceProvider.AddService(typeof(Interfaces.IOutput), output);
            Dialogs.Run(() => ok.PerformClick());
            ServiceProvider.AddService(typeof(Interfaces.IOutput), null);
            Assert.True(output.Lines.Count == 0, string.Join("\n", output.Lines));
            }

        ObjectBase saved = (ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, row.GetType(), true, row.ObjectType, row.Chapter);
        Assert.Equal("Проверка", TypeDescriptor.GetProperties(saved)[propName].GetValue(saved).ToString());
        if (checkOut)
            saved.CheckIn(true);
    }

    // "Разрешить" clicked for a permission entry added in the editor of a new row of "Permissions" turns the entry's Commit.
    [Fact]
    public void AllowOfAnAddedPermissionEntryIsClicked()
    {
        fixture.Explorer();
        BaseChapter chapter = DataSchema.Instance.ActivePart.Config.AllChapters.GetAllChapters().Cast<BaseChapter>().Single(c => c.Type == "Permissions");
        ObjectBase row = (ObjectBase)chapter.CreateObject();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            card.CurrentObj = row;
            card.ShowView(typeof(FormCardView));
            PermissionEditor editor = (PermissionEditor)((FormCardView)card.SelectedView).FormControl;
            Dialogs.All(editor).OfType<Calculation.BaseControls.IxsafenButton>().Single(b => b.Name == "bAdd").PerformClick();
            Assert.True(editor.Selected.Commit);
            Dialogs.All(editor).OfType<Calculation.BaseControls.PropertyCheckBox>().Single().Toggle();
            Assert.False(editor.Selected.Commit);
        }
    }
}
