using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Alneza.DiagramNet;
using Xunit;

namespace Controls.Tests
{
  public class DiagramNetTests
  {
    /// <summary>
    /// Passes mouse events to the designer as the window would.
    /// </summary>
    private class MouseDesigner : Designer
    {
      public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
      public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
      public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
    }

    [Fact]
    public void DragMovesTheClickedElementAndReportsTheSelection()
    {
      using (MouseDesigner designer = new MouseDesigner())
      {
        designer.Size = new Size(400, 300);
        RectangleElement a = new RectangleElement(20, 20, 100, 60);
        RectangleElement b = new RectangleElement(200, 150, 50, 50);
        designer.Document.AddElement(a);
        designer.Document.AddElement(b);
        int selections = 0;
        designer.ElementSelection += (s, e) => { selections++; Assert.Same(a, e.Elements[0]); };

        designer.Down(50, 50);
        designer.MoveTo(80, 90);
        designer.Up(80, 90);

        Assert.Equal(1, selections);
        Assert.Equal(new PointF(50, 60), a.Location);
        Assert.Equal(new PointF(200, 150), b.Location);
      }
    }

    [Fact]
    public void DesignerPaintsTheElementsAtTheirPlaces()
    {
      using (Designer designer = new Designer())
      {
        designer.Size = new Size(200, 100);
        designer.BackColor = Color.White;
        RectangleElement a = new RectangleElement(10, 10, 50, 50);
        a.FillColor1 = Color.Red;
        RectangleNode n1 = new RectangleNode(100, 10, 20, 20);
        RectangleNode n2 = new RectangleNode(160, 10, 20, 20);
        designer.Document.AddElement(a);
        designer.Document.AddElement(new ElipseElement(100, 50, 30, 30));
        designer.Document.AddElement(n1);
        designer.Document.AddElement(n2);
        designer.Document.AddElement(new StraightLinkElement(n1.Connectors[1], n2.Connectors[3]));
        using (Bitmap bmp = new Bitmap(200, 100))
        {
          designer.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 100));

          Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(35, 35).ToArgb());
          Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(80, 80).ToArgb());
          Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(140, 20).ToArgb());
        }
      }
    }

    [Fact]
    public void CornerDragResizesUntilTheCornersAreHidden()
    {
      using (MouseDesigner designer = new MouseDesigner())
      {
        RectangleElement a = new RectangleElement(20, 20, 100, 60);
        designer.Document.AddElement(a);
        designer.Down(50, 50);
        designer.Up(50, 50);

        designer.Down(120, 80);
        designer.MoveTo(150, 100);
        designer.Up(150, 100);
        Assert.Equal(new RectangleF(20, 20, 130, 80), a.GetUnsignedRectangle());

        designer.HideResizeCorners();
        designer.Down(149, 99);
        designer.MoveTo(159, 109);
        designer.Up(159, 109);
        Assert.Equal(new RectangleF(30, 30, 130, 80), a.GetUnsignedRectangle());
      }
    }

    [Fact]
    public void OutsideEditModeElementsAreSelectedButNotMoved()
    {
      using (MouseDesigner designer = new MouseDesigner())
      {
        RectangleElement a = new RectangleElement(20, 20, 100, 60);
        designer.Document.AddElement(a);
        designer.EditMode = false;

        designer.Down(50, 50);
        designer.MoveTo(80, 90);
        designer.Up(80, 90);

        Assert.Equal(1, designer.Document.SelectedElements.Count);
        Assert.Equal(new PointF(20, 20), a.Location);
      }
    }

    [Fact]
    public void FrameSelectsOnlyElementsWhollyInside()
    {
      using (MouseDesigner designer = new MouseDesigner())
      {
        RectangleElement inside = new RectangleElement(20, 20, 30, 30);
        RectangleElement across = new RectangleElement(90, 20, 30, 30);
        designer.Document.AddElement(inside);
        designer.Document.AddElement(across);

        designer.Down(5, 5);
        designer.MoveTo(100, 100);
        designer.Up(100, 100);

        Assert.Equal(1, designer.Document.SelectedElements.Count);
        Assert.Same(inside, designer.Document.SelectedElements[0]);
      }
    }

    [Fact]
    public void ClickInAddElementActionAddsElementOfTheChosenType()
    {
      using (MouseDesigner designer = new MouseDesigner())
      {
        designer.Document.ElementType = typeof(ElipseElement);
        designer.Document.Action = DesignerAction.AddElement;

        designer.Down(30, 40);
        designer.Up(30, 40);

        Assert.Equal(1, designer.Document.Elements.Count);
        Assert.IsType<ElipseElement>(designer.Document.Elements[0]);
        Assert.Equal(new PointF(30, 40), designer.Document.Elements[0].Location);
        Assert.Equal(DesignerAction.Select, designer.Document.Action);
      }
    }

    [Fact]
    public void SaveAndOpenKeepRegisteredElementsWithTheirAttributes()
    {
      Document.SetType(typeof(CommentBoxElement));
      Designer source = new Designer();
      CommentBoxElement note = new CommentBoxElement(10, 20, 80, 40);
      note.Label.Text = "Примечание";
      note.FillColor2 = Color.Empty;
      note.SetAttribute("CameraPath", "cam1");
      source.Document.AddElement(note);
      source.Document.AddElement(new LineElement(new PointF(0, 0), new PointF(5, 5)));
      MemoryStream ms = new MemoryStream();
      source.Save(ms);

      Designer target = new Designer();
      ms.Position = 0;
      target.Open(ms);

      Assert.Equal(1, target.Document.Elements.Count);
      CommentBoxElement read = Assert.IsType<CommentBoxElement>(target.Document.Elements[0]);
      Assert.Equal(new RectangleF(10, 20, 80, 40), read.GetUnsignedRectangle());
      Assert.Equal("Примечание", read.Label.Text);
      Assert.Equal(Color.Empty, read.FillColor2);
      Assert.Equal("cam1", read.GetAttribute("CameraPath"));
    }

    [Fact]
    public void ArrowRunsFromBorderToBorderOfTheLinkedNodes()
    {
      LinkNode n1 = new LinkNode();
      n1.Location = new PointF(0, 0);
      n1.Size = new SizeF(100, 40);
      LinkNode n2 = new LinkNode();
      n2.Location = new PointF(200, 100);
      n2.Size = new SizeF(100, 40);
      ArrowLinkElement arrow = new ArrowLinkElement(n1.Connectors[0], n2.Connectors[0]);

      arrow.CalcLink();

      LineElement line = (LineElement)((IControllable)arrow).GetController().OwnerElement;
      Assert.Equal(new PointF(90, 40), line.Point1);
      Assert.Equal(new PointF(210, 100), line.Point2);
    }

    [Fact]
    public void DeletingANodeRemovesItsLinksAndAllowsThemAgain()
    {
      Document doc = new Document();
      RectangleNode n1 = new RectangleNode(0, 0, 50, 50);
      RectangleNode n2 = new RectangleNode(100, 0, 50, 50);
      doc.AddElement(n1);
      doc.AddElement(n2);
      doc.AddElement(new StraightLinkElement(n1.Connectors[1], n2.Connectors[3]));
      Assert.False(doc.CanAddLink(n2.Connectors[3], n1.Connectors[1]));

      doc.SelectElement(n2);
      doc.DeleteSelectedElements();

      Assert.Equal(1, doc.Elements.Count);
      Assert.True(doc.CanAddLink(n1.Connectors[1], n2.Connectors[3]));
    }
  }
}
