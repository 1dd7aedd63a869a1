using System;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.FormsDesigner.Controls;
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

    [Fact]
    public void StatusEditorOpensForAStatusAndSavesAChange()
    {
        fixture.Explorer();
        BaseChapter chapter = DataSchema.Instance.ActivePart.FindChapter("Status");
        StatusRow status = (StatusRow)chapter.CreateObject();
        status["Status_Name"] = "Test.Status";
        status["Status_Caption"] = "Новый";
        status.Create();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            card.CurrentObj = status;
            var output = new FormDialogTests.Output();
            ServiceProvider.AddService(typeof(Interfaces.IOutput), output);
            card.ShowView(typeof(FormCardView));
            ServiceProvider.AddService(typeof(Interfaces.IOutput), null);
            Assert.True(output.Lines.Count == 0, string.Join("\n", output.Lines));
            FormUserControl editor = ((FormCardView)card.SelectedView).FormControl;
            Assert.IsType<Calculation.Controls.FormsDesigner.SystemControls.StatusEditor>(editor);
            FormTextBox caption = FormRuntimeTests.Find<FormTextBox>(editor, "formTextBox2");
            Assert.Equal("Новый", caption.TextBox.Text);
            // typed and OK pressed: the focus leaves the field, which posts its text
            caption.TextBox.Focus();
            caption.TextBox.Text = "Принят";
            Button ok = Dialogs.All(card.SelectedView).OfType<Calculation.BaseControls.OKCancelBar>().Single().OK;
            ok.Focus();
            Assert.True(ok.Enabled);
            Dialogs.Run(() => ok.PerformClick());
        }

        StatusRow saved = (StatusRow)chapter.LoadObject(status.Id, true);
        Assert.Equal("Принят", saved["Status_Caption"]);
    }
}
