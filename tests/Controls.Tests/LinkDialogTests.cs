using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Controls.DataGrid;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Xunit;

namespace Controls.Tests
{
  public class LinkDialogTests
  {
    /// <summary>
    /// A chapter whose rows are given; it records the time it was asked for.
    /// </summary>
    private class FixedChapter : ChapterElement
    {
      public ObjectBaseList Rows = new ObjectBaseList();
      public DateTime? AskedTime;

      public override ObjectBaseList GetRows(bool showBaseVersions, bool showHaveParent, bool showActualVersions, DateTime? time, IGridDBFilter filter, ObjectType objectType = ObjectType.Normal)
      {
        AskedTime = time;
        return Rows;
      }
    }

    private class NamedRow : Row
    {
      private readonly string name;

      public NamedRow(string name)
      {
        this.name = name;
      }

      public override string Caption
      {
        get { return name; }
      }
    }

    private static ListBox RowList(Control parent)
    {
      foreach (Control c in parent.Controls)
      {
        ListBox list = c as ListBox ?? RowList(c);
        if (list != null) return list;
      }
      return null;
    }

    [Fact]
    public void TheDialogListsTheChapterRowsAtTheGivenTimeAndReturnsThoseSelected()
    {
      DataSchema.Instance = new DataSchema();
      FixedChapter chapter = new FixedChapter { Caption = "Изделия" };
      NamedRow a = new NamedRow("A"), b = new NamedRow("B"), c = new NamedRow("C");
      chapter.Rows.Add(a);
      chapter.Rows.Add(b);
      chapter.Rows.Add(c);
      DateTime time = new DateTime(2020, 5, 1);

      using (LinkDialog dlg = new LinkDialog(chapter, time))
      {
        ListBox list = RowList(dlg);
        Assert.Equal(time, chapter.AskedTime);
        Assert.Equal(3, list.Items.Count);
        // the rows are named by their captions, as the product's other lists name them
        Assert.Equal(new[] { "A", "B", "C" }, list.Items.Cast<object>().Select(list.GetItemText));

        list.SetSelected(2, true);
        list.SetSelected(0, true);
        Assert.Equal(new DBObject[] { a, c }, dlg.SelectedRows.ToArray());

        // In selection order the rows come as the user picked them.
        dlg.SelectionInOrder = true;
        Assert.Equal(new DBObject[] { c, a }, dlg.SelectedRows.ToArray());

        dlg.MultiSelect = false;
        list.SelectedIndex = 1;
        Assert.Equal(new DBObject[] { b }, dlg.SelectedRows.ToArray());
      }
    }

    [Fact]
    public void FindNextOfTheOlderFindDialogSelectsTheNextMatchingNode()
    {
      using (BaseLinkTree tree = new BaseLinkTree())
      using (FindFormOld form = new FindFormOld())
      {
        tree.FocusedColumn = tree.Columns.Add();
        tree.AppendNode(new object[] { "Болт" }, null);
        var nut = tree.AppendNode(new object[] { "Гайка" }, null);
        typeof(FindFormOld).GetField("FindReplaceManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new FindReplaceManager(tree));
        form.FindWhat = "гайка";

        form.FindNext();

        Assert.Same(nut, tree.FocusedNode);
      }
    }
  }
}
