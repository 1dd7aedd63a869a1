using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Editors;
using Service;
using Xunit;

/// <summary>
/// Documents of the production part opened from the content explorer: viewers inside the program, other files with the
/// program the system associates with them.
/// </summary>
public class DocumentTests : ExplorerTestBase
{
    public DocumentTests(ClientFixture fixture)
        : base(fixture)
    {
    }

    private Document Create(string name, byte[] body)
    {
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Documents);
        var doc = (Document)content.SelectedChapter.CreateObject();
        doc.DocName = name;
        doc.CopyFromStream(new MemoryStream(body));
        doc.Create();
        content.ReloadGrid(doc.ObjectId);
        return doc;
    }

    // "Добавить": the field "Документ" takes the file chosen through its button (the editor's "Загрузить"), which is
    // stored in the document and, a picture, opens in the viewer.
    [Fact]
    public void FileChosenInTheDocumentFieldIsStoredAndShown()
    {
        string file = Path.Combine(ApplicationOptions.TempPath, "план.png");
        using (var bitmap = new Bitmap(4, 3))
            bitmap.Save(file, ImageFormat.Png);
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Documents);
        Dialogs.Answer<RowDialog>(DialogResult.OK, d =>
        {
            Dialogs.Answer<DropDownForm>(DialogResult.OK, f => Dialogs.All(f).OfType<Button>().Single(b => b.Text == "Загрузить").PerformClick());
            Dialogs.AnswerFile(file);
            FormTextBox field = Dialogs.All(d).OfType<FormTextBox>().Single(t => t.PropName == "DocName");
            Dialogs.All(field.TextBox).OfType<Button>().Single().PerformClick();
        });
        Run("AddElement");
        var doc = (Document)DatabaseHelper.Connector.LoadObject(Selected().Id, typeof(Document), true, content.SelectedChapter);
        Assert.Equal("план.png", doc.DocName);
        var body = new MemoryStream();
        doc.CopyToStream(body);
        Assert.Equal(File.ReadAllBytes(file), body.ToArray());

        Run("MainContent_View");
        AppWindow window = ServiceManager.Instance.AllDocumentWindows.OfType<AppWindow>().Last();
        Assert.Equal(new Size(4, 3), Assert.IsAssignableFrom<Calculation.BaseControls.KpImageViewer>(window.Child).Image.Size);
        window.Close();
    }

    [Fact]
    public void ImageDocumentIsShownInTheImageViewer()
    {
        var stream = new MemoryStream();
        using (var bitmap = new Bitmap(3, 2))
            bitmap.Save(stream, ImageFormat.Png);
        Create("схема.png", stream.ToArray());
        Run("MainContent_View");
        AppWindow window = ServiceManager.Instance.AllDocumentWindows.OfType<AppWindow>().Last();
        Assert.Equal(new Size(3, 2), Assert.IsAssignableFrom<Calculation.BaseControls.KpImageViewer>(window.Child).Image.Size);
        window.Close();
    }
}
