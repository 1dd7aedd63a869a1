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

    [Fact]
    public void ControlAddedInTheDesignerWithItsPropertyAndTheEditedScriptAreSavedAndTheFormOpensWithThem()
    {
        fixture.Explorer();
        DataForm stored = fixture.StoreForm(GuidHelper.Forms, "Test.Designer", FormRuntimeTests.Design, FormRuntimeTests.Script);

        FormEditor.Instance.Edit(stored);
        DesignerMainForm designer = FormEditor.FindEditor("Test.Designer");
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
}
