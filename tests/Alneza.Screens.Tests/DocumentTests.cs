using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Service;
using Calculation.Editors;
using Xunit;

/// <summary>
/// Stored documents opened from the client: an outside program's file written back, a video shown in the main window.
/// </summary>
[Collection("screens")]
public class DocumentTests
{
    private readonly MainForm form;

    public DocumentTests(ScreensFixture fixture)
    {
        form = fixture.Opened();
    }

    private static Document Stored(string name, byte[] body)
    {
        Document doc = (Document)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Documents).CreateObject();
        doc.DocName = name;
        doc.CopyFromStream(new MemoryStream(body));
        doc.Create();
        return doc;
    }

    private static byte[] Body(Document doc)
    {
        var stream = new MemoryStream();
        ((Document)DatabaseHelper.Connector.LoadObject(doc.Id, typeof(Document), true, doc.ObjectType, doc.Chapter)).CopyToStream(stream);
        return stream.ToArray();
    }

    // Opened through the explorer's editor (DocEditor.Edit) in a chapter edited in the base, where no check-out is taken; no
    // program is associated with .txt here (no xdg-open): the start fails quietly, as the code has it.
    [Fact]
    public void EditedFileIsSavedBack()
    {
        Document doc = Stored("notes.txt", Encoding.UTF8.GetBytes("first"));
        EditorHelper.Instance.GetEditor(doc.GetType(), doc).Edit(doc);
        Assert.Equal("first", File.ReadAllText(doc.FileName));

        bool written = false;
        string saved = "";
        for (int i = 0; i < 100 && saved != "second"; i++, Thread.Sleep(100))
            try
            {
                if (!written) { File.WriteAllText(doc.FileName, "second"); written = true; }
                saved = Encoding.UTF8.GetString(Body(doc));
            }
            catch (IOException) { } // the watcher still reads the file, or the server's file is written back while it is read: again
        Assert.Equal("second", saved);
    }

    // The video viewer is picked by the document's extension and hands the media player the file it wrote.
    [Fact]
    public void VideoDocumentIsShownInThePlayer()
    {
        Document video = Stored("film.mp4", new byte[] { 1, 2, 3 });
        DocEditor.Instance.View(video);

        var player = Dialogs.All(form).OfType<AxWMPLib.AxWindowsMediaPlayer>().Last();
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(player.URL));
    }
}
