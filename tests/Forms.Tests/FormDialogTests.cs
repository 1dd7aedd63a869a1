using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Service;
using Xunit;

[Collection("forms")]
public class FormDialogTests
{
    private readonly FormsFixture fixture;

    public FormDialogTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    private const string DialogDesign = @"
    partial class formDialog1
    {
        private Calculation.Controls.FormsDesigner.Controls.FormUserControl userControl1;
        private System.Windows.Forms.TextBox textBox1;

        private void InitializeComponent()
        {
            this.userControl1 = new Calculation.Controls.FormsDesigner.Controls.FormUserControl();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.userControl1.Name = ""userControl1"";
            this.userControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Name = ""textBox1"";
            this.userControl1.Controls.Add(this.textBox1);
            this.Controls.Add(this.userControl1);
            this.UserControl = this.userControl1;
        }
    }
";

    private const string DialogScript = @"using System;
using Calculation.Controls.FormsDesigner.Controls;

namespace scriptNamespace
{
    public partial class formDialog1 : FormDialog
    {
        public formDialog1()
        {
            InitializeComponent();
        }

        public string Answer
        {
            get { return textBox1.Text; }
        }
    }
}";

    // A script that asks the user through the dialog and hands on the answer.
    private const string Caller = @"namespace scriptNamespace
{
    public class Script1 : Calculation.Controls.FormsDesigner.Controls.FormUserControl
    {
        public string Ask()
        {
            dynamic dialog = Calculation.Controls.DialogManager.Instance.GetDialogByName(""Test.Dialog"");
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return dialog.Answer;
            return null;
        }
    }
}";

    [Fact]
    public void DialogFormReturnsItsResultToTheCallingScript()
    {
        fixture.Explorer();
        fixture.StoreForm(GuidHelper.DialogsForms, "Test.Dialog", DialogDesign, DialogScript);
        fixture.StoreForm(GuidHelper.ScriptForms, "Test.Caller", Caller, null);

        object answer = null;
        Dialogs.Answer<FormDialog>(DialogResult.OK, f => f.Controls.Find("textBox1", true)[0].Text = "Да");
        Dialogs.Run(() => answer = ((FormUserControl)ScriptManager.Instance.GetScriptByName("Test.Caller", true)).ExecuteMethod("Ask", new object[0]));

        Assert.Equal("Да", answer);
    }

    [Fact]
    public void CardFormTabShowsTheChaptersFormForTheObject()
    {
        // a chapter the server knew at its start (the row types of a chapter added later do not load on the server)
        fixture.Explorer();
        ChapterElement employees = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
        employees.FormName = "Test.Card";
        employees.IsChanged = true;
        employees.Save();
        fixture.StoreForm(GuidHelper.Forms, "Test.Card", FormRuntimeTests.Design, FormRuntimeTests.Script);
        Row row = employees.CreateObject() as Row;
        row["Name"] = "Петров";
        row.Create();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            var output = new Output();
            ServiceProvider.AddService(typeof(Interfaces.IOutput), output);
            card.CurrentObj = row;
            card.ShowView(typeof(FormCardView));
            ServiceProvider.AddService(typeof(Interfaces.IOutput), null);
            Assert.True(output.Lines.Count == 0, string.Join("\n", output.Lines));
            Assert.IsType<FormCardView>(card.SelectedView);

            FormUserControl form = ((FormCardView)card.SelectedView).FormControl;
            Assert.Equal("Test.Card", form.DataFormName);
            Assert.Equal("Петров", FormRuntimeTests.Find<FormTextBox>(form, "formTextBox1").TextBox.Text);
        }
    }

    public class Output : Interfaces.IOutput
    {
        public readonly List<string> Lines = new List<string>();
        public void Print(string str) { Lines.Add(str); }
        public void Print(Exception e) { Lines.Add(e.ToString()); }
        public void Clear() { Lines.Clear(); }
    }

    [Fact]
    public void CheckingFormsReportsAScriptThatDoesNotCompileWithTheCompilersMessage()
    {
        Calculation.Forms.ContentForm content = fixture.Explorer();
        // a new form, not saved yet: only forms that may be changed are checked
        DataForm form = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms).CreateObject() as DataForm;
        form.Name = "Test.Broken";
        form.DesignScriptBody = System.Text.Encoding.Unicode.GetBytes(FormRuntimeTests.Design);
        form.ScriptBody = System.Text.Encoding.Unicode.GetBytes(FormRuntimeTests.Script.Replace("InitializeComponent();", "InitializeComponent()"));
        var output = new Output();
        ServiceProvider.AddService(typeof(Interfaces.IOutput), output);

        try
        {
            content.CheckCompiled(form, false);
        }
        finally
        {
            ServiceProvider.AddService(typeof(Interfaces.IOutput), null);
        }

        Assert.Contains(output.Lines, line => line.Contains("Line: ") && line.Contains("expected"));
    }
}
