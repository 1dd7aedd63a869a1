using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls.Dialogs;
using Calculation.Controls.RowEditor;
using Calculation.Database;
using Service;
using Xunit;

/// <summary>
/// The explorer's commands for the administrator and the programmer (replacing an object by another, resaving through
/// the card, resaving and checking forms) and the row editor it opens on an element.
/// </summary>
[Collection("explorer")]
public class AdminCommandTests : ExplorerTestBase
{
    private const string Design = @"
    partial class formUserControl1
    {
        private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox1;

        private void InitializeComponent()
        {
            this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formTextBox1.Name = ""formTextBox1"";
            this.formTextBox1.PropName = ""Name"";
            this.Controls.Add(this.formTextBox1);
        }
    }
";

    private const string Script = @"using Calculation.Controls.FormsDesigner.Controls;

namespace scriptNamespace
{
    public partial class formUserControl1 : FormUserControl
    {
        public formUserControl1()
        {
            InitializeComponent();
        }
    }
}";

    public AdminCommandTests(ExplorerCommandsFixture fixture)
        : base(fixture)
    {
        Calculation.Service.Options.Instance.ViewOptions.DebugMode = true;
        // as Program.Main sets it: forms are compiled against the assemblies of the program's folder
        ApplicationOptions.ProgramPath = ClientFixture.Folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }

    private static DataForm Store(string name, string design, string script)
    {
        DataForm form = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms).CreateObject() as DataForm;
        form.Name = name;
        form.DesignScriptBody = Encoding.Unicode.GetBytes(design);
        form.ScriptBody = Encoding.Unicode.GetBytes(script);
        form.Create();
        return form;
    }

    private static ObjectBase Load(ObjectBase obj)
    {
        return (ObjectBase)DatabaseHelper.Connector.LoadObject(obj.Id, typeof(ObjectBase), true, obj.Chapter);
    }

    private static string Log()
    {
        return File.ReadAllText(Calculation.Service.LogManager.Instance.FullPath);
    }

    // The duplicate is replaced by the object chosen for it (its references go there) and marked deleted.
    [Fact]
    public void ObjectIsReplacedByAnother()
    {
        Row kept = Add("Кузнецов");
        Row twin = Add("Кузнецов (дубль)");
        // employees are a child chapter: its rows are chosen from a list
        Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == kept.ObjectId);
        });
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_ReplaceObject");
        Assert.True(Load(twin).FlagExist(ObjectFlags.MarkDeleted));
        Assert.False(Load(kept).FlagExist(ObjectFlags.MarkDeleted));
    }

    // The object chosen for the selected rows is one of them: it stays as it is.
    [Fact]
    public void ObjectChosenAsItsOwnReplacementIsKept()
    {
        Row kept = Add("Петров");
        Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == kept.ObjectId);
        });
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_ReplaceObject");
        Assert.False(Load(kept).FlagExist(ObjectFlags.MarkDeleted));
    }

    // The card shows the chapter's form, whose script marks the element before each save.
    [Fact]
    public void ElementIsResavedThroughItsCard()
    {
        Store("Test.Mark", Design, Script.Replace("    }\n}", @"
        public override void OnBeforeSave(System.ComponentModel.CancelEventArgs e)
        {
            Row[""Name""] = Row[""Name""] + "" (пересохранен)"";
        }
    }
}"));
        Row row = Add("Орлов");
        Run("App_CheckIn");
        var employees = (ChapterElement)content.SelectedChapter;
        string formName = employees.FormName;
        employees.FormName = "Test.Mark";
        try
        {
            Run("MainContent_ReSaveCards");
        }
        finally
        {
            employees.FormName = formName;
        }
        Assert.Equal("Орлов (пересохранен)", ((Row)Load(row))["Name"]);
    }

    // The designer writes the form's design code anew.
    [Fact]
    public void FormIsResavedThroughTheDesigner()
    {
        DataForm form = Store("Test.Resave", "// before the designer" + Design, Script);
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms);
        content.ReloadGrid(form.ObjectId);
        Run("MainContent_ReSaveForms");
        string design = Encoding.Unicode.GetString(((DataForm)Load(form)).DesignScriptBody);
        Assert.DoesNotContain("// before the designer", design);
        Assert.Contains("formTextBox1", design);
    }

    [Fact]
    public void FormThatDoesNotCompileIsReported()
    {
        DataForm form = Store("Test.Broken", Design, Script.Replace("InitializeComponent();", "InitializeComponent()"));
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms);
        // only a form checked out by the user is compiled: its row keeps its name through "Взять на изменение"
        content.ReloadGrid(form.ObjectId);
        Run("App_CheckOut");
        Assert.Equal("Test.Broken", ((DataForm)Assert.Single(content.Grid.Selected.Cast<ObjectBase>())).Name);
        int before = Log().Length;
        Run("MainContent_CheckForms");
        string output = Log().Substring(before);
        Assert.Contains("Errors:", output);
        Assert.Contains("Проверка завершена", output);
    }

    // The row editor on a new element of the products: it checks the element out.
    private RowEditorForm Edit(ChapterElement chapter, string name)
    {
        content.SelectedChapter = chapter;
        Add(name);
        Run("App_CheckIn");
        chapter.Options.UseEditor = true;
        // the tree of its child rows (its links are shown with settings of the production part it has not)
        chapter.Options.ChildRowsMode = true;
        try
        {
            Dialogs.Answer<SelectDateDialog>(DialogResult.OK);
            Run("MainContent_Edit");
        }
        finally
        {
            chapter.Options.UseEditor = false;
            chapter.Options.ChildRowsMode = false;
        }
        RowEditorForm editor = Dialogs.All(form).OfType<RowEditorForm>().Last();
        RowEditorControl control = editor.EditorControl;
        control.Selected = control.Object.BaseRow;
        return editor;
    }

    // The editor's check-in saves the edited row.
    [Fact]
    public void ElementIsEditedInTheRowEditor()
    {
        var chapter = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter("Izdelie");
        RowEditorForm editor = Edit(chapter, "Стол");
        Row row = editor.EditorControl.Selected;
        try
        {
            row["Name"] = "Стол письменный";
            Dialogs.Run(() => editor.EditorControl.Execute(form.FindCommand("App_CheckIn")));
        }
        finally
        {
            editor.Close();
        }
        Assert.Equal("Стол письменный", ((Row)chapter.LoadObject(row.ObjectId))["Name"]);
    }

    // The editor's card has the coefficients tab of the edited row, with the part's coefficient chapters.
    [Fact]
    public void RowEditorCardShowsTheRowsCoefficients()
    {
        var chapter = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter("Izdelie");
        RowEditorForm editor = Edit(chapter, "Шкаф");
        try
        {
            Calculation.Controls.Card card = Dialogs.All(editor.EditorControl).OfType<Calculation.Controls.Card>().First();
            // the card's tabs switch views once their window exists (the editor is docked in the main window, which the tests do not show)
            Assert.NotEqual(IntPtr.Zero, Dialogs.All(card).OfType<TabControl>().First().Handle);
            card.ShowView(typeof(CoefsObjectView));
            var tree = Dialogs.All(Assert.IsType<CoefsObjectView>(card.SelectedView)).OfType<Calculation.Controls.KoefTree>().Single();
            Assert.Same(DataSchema.Instance.ActivePart.Config.KoefChapter, tree.MainChapter);
        }
        finally
        {
            editor.Close();
        }
    }
}
