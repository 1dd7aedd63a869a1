using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.DataGrid.Editor;
using DevExpress.XtraEditors;
using Xunit;

namespace Controls.Tests
{
  public class PropertyGridTests
  {
    /// <summary>
    /// An editor that picks its value in a dialog, as the link editor does in its LinkDialog.
    /// </summary>
    private class PickEditor : UITypeEditor
    {
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
      {
        return UITypeEditorEditStyle.Modal;
      }

      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
        using (Form dialog = new Form())
        {
          dialog.Shown += delegate { dialog.Close(); };
          dialog.ShowDialog();
        }
        return "Cal2";
      }
    }

    /// <summary>
    /// An editor that asks its provider for a service a grid cell does not offer.
    /// </summary>
    private class AskingEditor : UITypeEditor
    {
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
      {
        return UITypeEditorEditStyle.Modal;
      }

      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
        return provider.GetService(typeof(IDesignerHost)) == null ? "Cal2" : value;
      }
    }

    public class Stamp
    {
      [Editor(typeof(AskingEditor), typeof(UITypeEditor))]
      public string Calendar { get; set; }
    }

    public class Place
    {
      public string Area { get; set; }

      [Editor(typeof(PickEditor), typeof(UITypeEditor))]
      public string Calendar { get; set; }
    }

    private static Control[] All(Control parent)
    {
      return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
    }

    // ObjectPropsCardView shows "Применить" when the value handed on as the old one differs from the new one.
    [Fact]
    public void AValuePickedInAnEditorsDialogIsHandedOnWithTheValueItHadBefore()
    {
      using (Form form = new Form())
      {
        IxsafenPropertyGrid grid = new IxsafenPropertyGrid { Dock = DockStyle.Fill };
        form.Controls.Add(grid);
        form.Show();
        grid.SelectedObject = new Place { Area = "U1", Calendar = "Cal1" };
        GridItem root = grid.SelectedGridItem;
        while (root.Parent != null)
          root = root.Parent;
        root.GridItems[0].GridItems["Calendar"].Select();
        object old = null;
        grid.PropertyValueChanged += (s, e) => old = e.OldValue;

        All(grid).OfType<Button>().Single(b => b.Visible).PerformClick();

        Assert.Equal("Cal1", old);
        Assert.Equal("Calendar", grid.SelectedGridItem.Label);
      }
    }

    [Fact]
    public void AGridCellKeepsTheValuePickedByAnEditorThatAsksForAServiceTheCellLacks()
    {
      using (Form form = new Form())
      {
        Stamp stamp = new Stamp { Calendar = "Cal1" };
        PropertyGridEditorControl editor = new PropertyGridEditorControl { Dock = DockStyle.Fill };
        form.Controls.Add(editor);
        form.Show();
        editor.SetEditValue("Cal1", new Dictionary<string, object> { { "Descriptor", TypeDescriptor.GetProperties(stamp)["Calendar"] }, { "Object", stamp } });

        ButtonEdit box = All(editor).OfType<ButtonEdit>().Single(b => b.Visible);
        box.PerformClick(box.Properties.Buttons[0]);

        Assert.Equal("Cal2", editor.GetEditValue());
      }
    }
  }
}
