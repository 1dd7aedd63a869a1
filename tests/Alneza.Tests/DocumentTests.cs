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
