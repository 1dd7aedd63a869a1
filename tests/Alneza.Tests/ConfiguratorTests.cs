using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Service;
using Xunit;

/// <summary>
/// The configurator of the production part: chapters, properties, settings, briefcase, undo and save.
/// </summary>
[Collection("client")]
public class ConfiguratorTests
{
    private readonly ClientFixture fixture;
    private readonly MainForm form;
    private readonly ConfiguratorForm configurator;
    private readonly ConfigTree tree;

    public ConfiguratorTests(ClientFixture fixture)
    {
        this.fixture = fixture;
        form = fixture.LoggedIn();
        fixture.Explorer();
        Dialogs.Run(() => form.Execute(form.FindCommand("Confige")));
        configurator = Dialogs.All(form).OfType<ConfiguratorForm>().Last();
        tree = Dialogs.All(configurator).OfType<ConfigTree>().Single();
    }

    private void Run(string command)
    {
        Dialogs.Run(() => configurator.Execute(form.FindCommand(command)));
    }

    // A chapter added with a property of its own is saved with the configuration's copies reloaded: the save asks the
    // watchdog (ServerRestarter.exe) to restart the server (the call reaches it: without it the proxy's call fails), and
    // with the row classes the server rebuilt (as the client takes them at its next login) the chapter's rows keep it.
    [Fact]
    public void ChapterAddedWithAPropertyIsSavedAndItsRowsKeepIt()
    {
        tree.SelectedChapter = configurator.Config.Part.FindChapter("Main");
        Run("Config_AddChapter");
        var chapter = (ChapterElement)tree.SelectedChapter;
        chapter.Type = "Sklad";
        chapter.Caption = "Склады";
        chapter.Properties.Add(new PropertyTemplate("Address", "Адрес") { Type = PropertyType.String });

        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ClientFixture.Folder, "ServerRestarter.exe") + "\"") { UseShellExecute = false, WorkingDirectory = ClientFixture.Folder };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process watchdog = Process.Start(start);
        try
        {
            ClientFixture.WaitForPort(fixture.Port + 102, 60);
            Dialogs.AnswerMessage(DialogResult.Yes);
            Run("Save");
        }
        finally
        {
            watchdog.Kill();
            configurator.Close();
        }

        IGetAssembies assemblies = DatabaseHelper.Connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
        form.Execute(form.FindCommand("Part_Close"));
        AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        BaseChapter saved = DataSchema.Instance.ActivePart.FindChapter("Sklad");
        Row row = (Row)saved.CreateObject();
        row["Address"] = "Лесная, 5";
        row.Create();
        Assert.Equal("Лесная, 5", ((Row)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, saved))["Address"]);
    }

    // A folder and a sub-chapter are added where they are chosen and deleted again (the tree edits the part's configuration).
    [Fact]
    public void FolderAndSubChapterAreAddedAndDeleted()
    {
        BaseChapter main = configurator.Config.Part.FindChapter("Main");
        tree.SelectedChapter = main;
        Dialogs.Answer<NewChapterForm>(DialogResult.OK, d =>
        {
            Dialogs.All(d).Single(c => c.Name == "tType").Text = "Papka";
            Dialogs.All(d).Single(c => c.Name == "tCaption").Text = "Папка";
        });
        Run("Config_AddFolder");
        BaseChapter folder = Assert.IsType<FolderChapter>(tree.SelectedChapter);
        Assert.Same(main, folder.ParentChapter);
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("Config_DeleteChapter");
        Assert.DoesNotContain(folder, main.Chapters.Cast<BaseChapter>());

        BaseChapter employees = configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        tree.SelectedChapter = employees;
        Run("Config_AddSubChapter");
        BaseChapter sub = tree.SelectedChapter;
        Assert.Same(employees, sub.ParentChapter);
        Assert.Equal(employees.Caption, sub.Caption);
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("Config_DeleteChapter");
        Assert.DoesNotContain(sub, employees.Chapters.Cast<BaseChapter>());
        configurator.Close();
    }

    [Fact]
    public void SettingsIconAndChaptersGoOut()
    {
        object edited = null;
        Dialogs.Answer<ConfigSettingsForm>(DialogResult.OK, d => edited = Dialogs.All(d).OfType<PropertyGrid>().Single().SelectedObject);
        Run("Config_Settings");
        Assert.Same(configurator.Config.AllChapters, edited);

        BaseChapter employees = configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        tree.SelectedChapter = employees;
        string icon = Path.Combine(ApplicationOptions.TempPath, "icon.png");
        Dialogs.AnswerFile(icon);
        Run("Config_CopyIcon");
        using (var image = System.Drawing.Image.FromFile(icon))
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);

        // the chapter checked in the export dialog goes to the briefcase, written to a file from there
        Dialogs.Answer<ExportChaptersDialog>(DialogResult.OK, d =>
        {
            var list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            list.SetItemChecked(list.Items.IndexOf(employees), true);
        });
        Run("Config_ToBriefcase");
        Dialogs.Run(() => form.Execute(form.FindCommand("Briefcase")));
        string file = Path.Combine(ApplicationOptions.TempPath, "chapters" + Calculation.Controls.Service.ObjectsIEManager.Extension);
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => Dialogs.All(Calculation.Forms.BriefcaseForm.Instance).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Экспортировать").PerformClick());
        Assert.NotNull(((Calculation.Controls.Service.IEObject)SerializeHelper.Load(file, typeof(Calculation.Controls.Service.IEObject))).Objects.FindByObjectId(employees.ObjectId));
        configurator.Close();
    }

    // The chapter page's fields (the designer code gives them their label on top and one line of height) show the
    // chapter's values in editors of the field's full height, and a caption typed there becomes the chapter's.
    [Fact]
    public void ChapterFieldsShowTheirValuesAndTakeATypedCaption()
    {
        BaseChapter employees = configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        tree.SelectedChapter = employees;
        Func<string, Calculation.BaseControls.IxsafenTextBox> editor = name =>
        {
            var page = Dialogs.All(configurator).OfType<ChapterPropertiesControl>().Single();
            var field = Dialogs.All(page).OfType<Calculation.BaseControls.PropertyTextBox>().Single(b => b.Name == name);
            var box = field.Controls.OfType<Calculation.BaseControls.IxsafenTextBox>().Single();
            Assert.Equal(field.ClientSize.Height, box.Height);
            return box;
        };
        Assert.Equal("Sotrudnik", editor("propertyTextBoxType").Text);
        Assert.Equal(employees.Caption, editor("propertyTextBoxCaption").Text);

        editor("propertyTextBoxCaption").Text = "Персонал";
        Assert.Equal("Персонал", employees.Caption);
        configurator.Close();
    }

    // The chapter page's check boxes (the designer code leaves them a placeholder caption) are named by their property.
    [Fact]
    public void ChapterCheckBoxesAreNamedByTheirProperty()
    {
        tree.SelectedChapter = configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        var page = Dialogs.All(configurator).OfType<ChapterPropertiesControl>().Single();
        var boxes = Dialogs.All(page).OfType<Calculation.BaseControls.PropertyCheckBox>().ToList();
        Assert.Equal("Принадлежащие объекты", boxes.Single(b => b.Name == "propertyCheckBoxChildRowsMode").Properties.Caption);
        Assert.Empty(boxes.Where(b => b.Properties.Caption.StartsWith("propertyCheckBox")).Select(b => b.Name));
        configurator.Close();
    }

    // A caption typed on one chapter and the editor option ticked on another turn their fields bold in turn, and the
    // font the page's fields inherit still draws text.
    [Fact]
    public void FieldsMarkedOnTwoChaptersLeaveTheInheritedFontUsable()
    {
        var page = Dialogs.All(configurator).OfType<ChapterPropertiesControl>().Single();
        var caption = Dialogs.All(page).OfType<Calculation.BaseControls.PropertyTextBox>().Single(b => b.Name == "propertyTextBoxCaption");
        var useEditor = Dialogs.All(page).OfType<Calculation.BaseControls.PropertyCheckBox>().Single(b => b.Name == "propertyCheckBoxUseEditor");
        tree.SelectedChapter = configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        caption.Controls.OfType<Calculation.BaseControls.IxsafenTextBox>().Single().Text = "Персонал";
        tree.SelectedChapter = configurator.Config.Part.FindChapter(GuidHelper.Documents);
        useEditor.Checked = !useEditor.Checked;
        Assert.True(useEditor.Font.Bold);
        Assert.False(caption.Font.Bold);
        Assert.NotEqual(System.Drawing.Size.Empty, TextRenderer.MeasureText("Документы", useEditor.Parent.Font));
        configurator.Close();
    }

    // A form selected in a chapter's "Формы\События" list enables the remove button, which takes it out of the chapter's FormName.
    [Fact]
    public void FormSelectedInAChapterListIsRemoved()
    {
        form.Show();
        var employees = (ChapterElement)configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        tree.SelectedChapter = employees;
        var page = Dialogs.All(configurator).OfType<DevExpress.XtraTab.XtraTabPage>().Single(p => p.Text == "Формы\\События");
        ((IxsafenNavigator)page.Parent).SelectedPage = page;
        var list = Dialogs.All(page).OfType<Calculation.Configurator.Controls.FormList>().Single();
        Dialogs.All(list).OfType<Calculation.BaseControls.IxsafenListBox>().Single().SelectedItem = "SotrudnikForm";
        var remove = Dialogs.All(list).OfType<Button>().Single(b => b.Name == "bRemove");
        Assert.True(remove.Enabled);
        remove.PerformClick();
        Assert.DoesNotContain("SotrudnikForm", employees.FormName.Split(';'));
        configurator.Close();
    }

    // A chapter selected in a chapter's list of the documents it creates enables the remove button, which takes it out of
    // the chapter's DocumentName.
    [Fact]
    public void DocumentChapterSelectedInAChapterListIsRemoved()
    {
        form.Show();
        var employees = (ChapterElement)configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        employees.DocumentName = "Sotrudnik";
        tree.SelectedChapter = employees;
        var page = Dialogs.All(configurator).OfType<DevExpress.XtraTab.XtraTabPage>().Single(p => p.Text == "Формы\\События");
        ((IxsafenNavigator)page.Parent).SelectedPage = page;
        var list = Dialogs.All(page).OfType<Calculation.Configurator.Controls.ChaptersListControl>().Single(c => c.Name == "chaptersListControl2");
        Dialogs.All(list).OfType<Calculation.BaseControls.IxsafenListBox>().Single().SelectedIndex = 0;
        var remove = Dialogs.All(list).OfType<Button>().Single(b => b.Name == "bRemove");
        Assert.True(remove.Enabled);
        remove.PerformClick();
        Assert.Equal("", employees.DocumentName);
        configurator.Close();
    }

    // A report selected in a chapter's report list enables the remove button, which takes it out of the chapter's ReportName.
    [Fact]
    public void ReportSelectedInAChapterListIsRemoved()
    {
        form.Show();
        var employees = (ChapterElement)configurator.Config.Part.FindChapter(GuidHelper.Sotrudnik);
        employees.ReportName = "Табель";
        tree.SelectedChapter = employees;
        var page = Dialogs.All(configurator).OfType<DevExpress.XtraTab.XtraTabPage>().Single(p => p.Text == "Формы\\События");
        ((IxsafenNavigator)page.Parent).SelectedPage = page;
        var list = Dialogs.All(page).OfType<Calculation.Configurator.Controls.ReportList>().Single();
        Dialogs.All(list).OfType<Calculation.BaseControls.IxsafenEditableListBox>().Single().SelectedIndex = 0;
        var remove = Dialogs.All(list).OfType<Button>().Single(b => b.Name == "bRemove");
        Assert.True(remove.Enabled);
        remove.PerformClick();
        Assert.Equal("", employees.ReportName);
        configurator.Close();
    }

    // On the page of the configuration's common properties a property is added, selected and deleted again.
    [Fact]
    public void CommonPropertyIsAddedAndDeleted()
    {
        var page = Dialogs.All(configurator).OfType<DevExpress.XtraTab.XtraTabPage>().First(c => c.Name == "tabProps");
        ((IxsafenNavigator)page.Parent).SelectedPage = page;
        PropertyTemplateList props = configurator.Config.AllChapters.DefaultProps;
        int count = props.Count;
        Run("AddProperty");
        Assert.Equal(count + 1, props.Count);
        Run("DeleteProperty");
        Assert.Equal(count, props.Count);
        configurator.Close();
    }
}
