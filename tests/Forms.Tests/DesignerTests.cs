using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Editors;
using Calculation.Forms;
using SampleDesignerApplication;
using Service;
using Xunit;

[Collection("forms")]
public class DesignerTests
{
    private readonly FormsFixture fixture;

    public DesignerTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    // A form stored with the test form's design and script, opened in the designer.
    private DesignerMainForm Open(string name)
    {
        fixture.Explorer();
        FormEditor.Instance.Edit(fixture.StoreForm(GuidHelper.Forms, name, FormRuntimeTests.Design, FormRuntimeTests.Script));
        return FormEditor.FindEditor(name);
    }

    [Fact]
    public void ControlAddedInTheDesignerWithItsPropertyAndTheEditedScriptAreSavedAndTheFormOpensWithThem()
    {
        DesignerMainForm designer = Open("Test.Designer");
        DataForm stored = designer.DataForm;
        try
        {
            Assert.Equal(6, designer.Host.Container.Components.Count);
            Control added = designer.AddControl(typeof(FormTextBox));
            TypeDescriptor.GetProperties(added)["PropName"].SetValue(added, "Profession");
            designer.ScriptText = designer.ScriptText.Replace(@""" готов""", @""" принят""");
            designer.SaveForm();
        }
        catch (Exception)
        {
            Console.WriteLine(designer.DesignText());
            throw;
        }
        finally
        {
            designer.Dispose();
        }

        FormUserControl form = FormManager.Instance.GetFormByName("Test.Designer", true);
        Assert.Equal("Profession", form.Controls.OfType<FormTextBox>().Single(c => c.Name == "formTextBox2").PropName);
        Assert.Equal("Name", FormRuntimeTests.Find<FormTextBox>(form, "formTextBox1").PropName);
        Assert.Equal("Zakaz", FormRuntimeTests.Find<FormObjectGrid>(form, "formObjectGrid1").ChapterName);
        Assert.Contains("принят", System.Text.Encoding.Unicode.GetString(stored.ScriptBody));
        Row row = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik).CreateObject() as Row;
        row["Name"] = "Сидоров";
        using (var window = new Form())
        {
            window.Controls.Add(form);
            window.Show();
            form.SetObjects(row);
            FormRuntimeTests.Find<FormButton>(form, "formButton1").PerformClick();
        }
        Assert.Equal("Сидоров принят", row["Name"]);
    }

    // "Редактировать" on a row of the chapter of forms opens it in the designer (nothing registered the forms' editor: the
    // explorer showed the row's card, and "Открыть скрипт"/"Открыть форму" ended in NullReferenceException).
    [Fact]
    public void FormIsEditedFromTheExplorerInTheDesigner()
    {
        ContentForm content = fixture.Explorer();
        DataForm stored = fixture.StoreForm(GuidHelper.Forms, "Test.Edited", FormRuntimeTests.Design, null);
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms);
        content.ReloadGrid(stored.ObjectId);

        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_Edit")));
        DesignerMainForm designer = FormEditor.FindEditor("Test.Edited");
        Assert.NotNull(designer);
        designer.Close();
    }

    // The designer is saved by the main window's "Правка -> Сохранить", which follows the window entered, as the product's
    // document windows are; a text changed in the property grid is on the form the designer opens again.
    [Fact]
    public void DesignerSavedByTheMainWindowOpensAgainWithTheChange()
    {
        DesignerMainForm designer = Open("Test.Saved");
        Control button = (Control)designer.Host.Container.Components["formButton1"];
        TypeDescriptor.GetProperties(button)["Text"].SetValue(button, "Принять");

        Command save = fixture.Form.FindCommand("Save");
        fixture.Form.dockManager.ActivePanel = designer.DockPanel;
        Assert.True(save.Enabled);
        Dialogs.Run(() => fixture.Form.Execute(save));
        designer.Close();

        FormEditor.Instance.Edit(FormManager.Instance.GetDataFormByName("Test.Saved", true));
        designer = FormEditor.FindEditor("Test.Saved");
        try
        {
            Assert.Equal("Принять", ((Control)designer.Host.Container.Components["formButton1"]).Text);
        }
        finally
        {
            designer.Close();
        }
    }

    // A new form without a script, with a button and a label placed and saved, is compiled from the designer's code alone
    // (ScriptBody stored as an empty script was compiled instead: nothing).
    [Fact]
    public void NewFormWithoutScriptKeepsItsControls()
    {
        fixture.Explorer();
        FormEditor.Instance.Edit(fixture.StoreForm(GuidHelper.Forms, "Test.NoScript", "", null));
        DesignerMainForm designer = FormEditor.FindEditor("Test.NoScript");
        designer.AddControl(typeof(FormButton));
        designer.AddControl(typeof(FormLabel));
        designer.SaveForm();
        designer.Close();

        FormUserControl form = FormManager.Instance.GetFormByName("Test.NoScript", true);
        Assert.Single(form.Controls.OfType<FormButton>());
        Assert.Single(form.Controls.OfType<FormLabel>());
    }
}
