using System;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Service;
using Xunit;

[Collection("forms")]
public class FormRuntimeTests
{
    private readonly FormsFixture fixture;

    public FormRuntimeTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    // The designer's code of a form: its controls, bound to the row's properties, and the button's handler hooked up.
    public const string Design = @"
    partial class formUserControl1
    {
        private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox1;
        private Calculation.Controls.FormsDesigner.Controls.FormCheckBox formCheckBox1;
        private Calculation.Controls.FormsDesigner.Controls.FormDate formDate1;
        private Calculation.Controls.FormsDesigner.Controls.FormObjectGrid formObjectGrid1;
        private Calculation.Controls.FormsDesigner.Controls.FormButton formButton1;

        private void InitializeComponent()
        {
            this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formCheckBox1 = new Calculation.Controls.FormsDesigner.Controls.FormCheckBox();
            this.formDate1 = new Calculation.Controls.FormsDesigner.Controls.FormDate();
            this.formObjectGrid1 = new Calculation.Controls.FormsDesigner.Controls.FormObjectGrid();
            this.formButton1 = new Calculation.Controls.FormsDesigner.Controls.FormButton();
            this.formTextBox1.Name = ""formTextBox1"";
            this.formTextBox1.PropName = ""Name"";
            this.formTextBox1.SetOnChange = true;
            this.formCheckBox1.Name = ""formCheckBox1"";
            this.formCheckBox1.PropName = ""Done"";
            this.formDate1.Name = ""formDate1"";
            this.formDate1.PropName = ""Srok"";
            this.formObjectGrid1.Name = ""formObjectGrid1"";
            this.formObjectGrid1.ChapterName = ""Zakaz"";
            this.formButton1.Name = ""formButton1"";
            this.formButton1.Text = ""Готово"";
            this.formButton1.Click += new System.EventHandler(this.formButton1_Click);
            this.Controls.Add(this.formTextBox1);
            this.Controls.Add(this.formCheckBox1);
            this.Controls.Add(this.formDate1);
            this.Controls.Add(this.formObjectGrid1);
            this.Controls.Add(this.formButton1);
        }
    }
";

    // The form's script as a user writes it: the grid lists the chapter's orders, the button marks the order's name.
    public const string Script = @"using System;
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls;

namespace scriptNamespace
{
    public partial class formUserControl1 : FormUserControl
    {
        public formUserControl1()
        {
            InitializeComponent();
        }

        public override void OnAfterSetObjects()
        {
            formObjectGrid1.RowSource = Row.ChapterElement.GetRows();
        }

        private void formButton1_Click(object sender, EventArgs e)
        {
            Row[""Name""] = Row[""Name""] + "" готов"";
        }
    }
}";

    public static T Find<T>(Control form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true).Single();
    }

    [Fact]
    public void StoredFormOpensByNameShowsTheRowSavesAChangeAndRunsTheButtonScript()
    {
        ChapterElement orders = fixture.Orders();
        fixture.StoreForm(GuidHelper.Forms, "Test.Runtime", Design, Script);
        Row row = orders.CreateObject() as Row;
        row["Name"] = "Заказ 1";
        row["Srok"] = new DateTime(2026, 12, 1);
        row.Create();

        FormUserControl form = FormManager.Instance.GetFormByName("Test.Runtime");
        using (var window = new Form())
        {
            window.Controls.Add(form);
            window.Show();
            // taken for editing, as the card takes it
            Row edited = (Row)orders.LoadObject(row.Id, true);
            edited.CheckOut();
            form.SetObjects(edited);

            Assert.Equal("Заказ 1", Find<FormTextBox>(form, "formTextBox1").TextBox.Text);
            Assert.Equal(new DateTime(2026, 12, 1), Dialogs.All(form).OfType<DevExpress.XtraEditors.DateEdit>().Single().EditValue);
            Assert.Contains(form.Row.Id, Find<FormObjectGrid>(form, "formObjectGrid1").RowSource.Cast<DBObject>().Select(o => o.Id));
            Find<FormTextBox>(form, "formTextBox1").TextBox.Text = "Заказ 2";
            Find<FormButton>(form, "formButton1").PerformClick();
            Assert.False(Dialogs.All(form).OfType<CheckBox>().Single().Checked);
            form.Save();
            edited.CheckIn(true);
        }

        Row saved = (Row)orders.LoadObject(row.Id, true);
        Assert.Equal("Заказ 2 готов", saved["Name"]);
        Assert.Equal(new DateTime(2026, 12, 1), saved["Srok"]);
    }

    // A field the row hides (as a dialog hides one it does not ask for) keeps its value in an auto-complete box bound to it.
    [Fact]
    public void AutoCompleteBoxKeepsTheValueOfAFieldTheRowHides()
    {
        Row row = fixture.Orders().CreateObject() as Row;
        row["Name"] = "Заказ 3";
        ((IElementWithProperties)row).SetPropertyBrowsable("Name", false);
        using (var box = new FormAutoCompleteTextBox { PropName = "Name" })
            ((IDataFormElement)box).SetObjects(new DBObjectList(row));
        Assert.Equal("Заказ 3", row["Name"]);
    }
}
