using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alneza.DiagramNet;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Service;
using Xunit;

[Collection("forms")]
public class DiagramTests
{
    private readonly FormsFixture fixture;

    public DiagramTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    private static void Click(Control control, Point p)
    {
        foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
            control.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
    }

    private static IxsafenDataDesignerView Open(Card card, ObjectBase schema)
    {
        card.CurrentObj = schema;
        card.ShowView(typeof(FormCardView));
        return Dialogs.All(((FormCardView)card.SelectedView).FormControl).OfType<IxsafenDataDesignerView>().Single();
    }

    // The diagram places the row picked in its "Добавить" dialog on the next click, one at a time: the dialog keeps one pick.
    [Fact]
    public void TheDiagramsAddDialogKeepsOnePickedStatus()
    {
        fixture.Explorer();
        Part part = DataSchema.Instance.ActivePart;
        foreach (string name in new[] { "Test.First", "Test.Second" })
        {
            Row status = (Row)part.FindChapter("Status").CreateObject();
            status["Status_Name"] = name;
            status["Status_Caption"] = name;
            status.Create();
        }
        Row schema = (Row)part.FindChapter("StatusSchema").CreateObject();
        schema["Schema_Name"] = "Test.OnePick";
        schema.Create();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            IxsafenDataDesignerView view = Open(card, schema);
            int picked = 0;
            Dialogs.Answer<LinkDialog>(DialogResult.OK, d =>
            {
                ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
                foreach (string name in new[] { "Test.First", "Test.Second" })
                    list.SetSelected(list.Items.IndexOf(list.Items.Cast<Row>().First(r => (string)r["Status_Name"] == name)), true);
                picked = list.SelectedItems.Count;
            });
            Dialogs.Run(() => view.Execute(view.FindCommand("Add")));
            Assert.Equal(1, picked);
        }
    }

    // The status schema's diagram (IxsafenDataDesignerView in the schema's system editor): two statuses are placed on it from
    // the status chapter, joined by a link, and saved.
    [Fact]
    public void StatusSchemaDiagramPlacesTwoStatusesAndALinkAndSavesThem()
    {
        fixture.Explorer();
        Part part = DataSchema.Instance.ActivePart;
        foreach (string name in new[] { "Test.Open", "Test.Closed" })
        {
            Row status = (Row)part.FindChapter("Status").CreateObject();
            status["Status_Name"] = name;
            status["Status_Caption"] = name;
            status.Create();
        }
        Row schema = (Row)part.FindChapter("StatusSchema").CreateObject();
        schema["Schema_Name"] = "Test.Schema";
        schema.Create();

        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            IxsafenDataDesignerView view = Open(card, schema);
            foreach (var place in new[] { new { Name = "Test.Open", At = new Point(20, 30) }, new { Name = "Test.Closed", At = new Point(200, 120) } })
            {
                Dialogs.Answer<LinkDialog>(DialogResult.OK, d =>
                {
                    ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
                    list.SelectedItem = list.Items.Cast<Row>().Single(r => (string)r["Status_Name"] == place.Name);
                });
                Dialogs.Run(() => view.Execute(view.FindCommand("Add")));
                Click(view.designer, place.At);
            }
            foreach (BaseElement node in view.designer.Document.Elements)
                view.designer.Document.SelectElement(node);
            view.Execute(view.FindCommand("AddLink"));
            Button ok = Dialogs.All(card.SelectedView).OfType<Calculation.BaseControls.OKCancelBar>().Single().OK;
            Assert.True(ok.Enabled);
            Dialogs.Run(() => ok.PerformClick());
        }

        // the schema holds the two statuses made from the chapter's, each at its place, and the link between them
        Row saved = (Row)part.FindChapter("StatusSchema").LoadObject(schema.Id, true);
        Row[] statuses = saved.OwnLinks.Cast<BaseLink>()
            .Select(l => (Row)DatabaseHelper.Connector.LoadObject(l.ChildRowId, typeof(ObjectBase), true, part.FindChapter("Status"))).ToArray();
        Assert.Equal(new[] { "Test.Closed", "Test.Open" }, statuses.Select(r => (string)r["Status_Name"]).OrderBy(n => n));
        Row open = statuses.Single(r => (string)r["Status_Name"] == "Test.Open");
        open.RowPropertyHelper.LoadAdditionalProperties();
        Assert.Equal(20, Convert.ToInt32(open.RowPropertyHelper.GetAdditionalPropertyValue("cX")));
        Assert.Equal(30, Convert.ToInt32(open.RowPropertyHelper.GetAdditionalPropertyValue("cY")));
        BaseLink link = statuses.SelectMany(r => r.OwnLinks.Cast<BaseLink>()).Single();
        Assert.Contains(link.ChildRowId, statuses.Select(r => r.ObjectId));
        Assert.NotEqual(link.ChildRowId, link.Row.ObjectId);

        // opened again, the schema draws its two statuses at their places and the link between them
        using (var window = new Form())
        using (Card card = new Card())
        {
            window.Controls.Add(card);
            window.Show();
            IxsafenDataDesignerView view = Open(card, (ObjectBase)part.FindChapter("StatusSchema").LoadObject(schema.Id, true));
            LinkNode[] nodes = view.designer.Document.Elements.OfType<LinkNode>().ToArray();
            Func<LinkNode, string> name = n => (string)((Row)n.Link.ChildRow)["Status_Name"];
            Assert.Equal(new[] { "Test.Closed", "Test.Open" }, nodes.Select(name).OrderBy(n => n));
            Assert.Equal(new PointF(20, 30), nodes.Single(n => name(n) == "Test.Open").Location);
            Assert.Single(view.designer.Document.Elements.OfType<ArrowLinkElement>());
        }
    }
}
