using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Dialog that edits a diagram: a tool button for each element type registered with
  /// Document.SetType, the designer, and a property grid for the selected element.
  /// </summary>
  public class DiagramEditor : Form
  {
    private Designer designer;
    private ToolStrip toolStrip;
    private PropertyGrid propertyGrid;
    private Splitter splitter;

    public DiagramEditor()
    {
      InitializeComponent();
      foreach (Type t in Document.RegisteredTypes)
      {
        BaseElement sample = (BaseElement)Activator.CreateInstance(t);
        ToolStripButton button = new ToolStripButton(sample.GetToolbarCaption(), sample.GetToolbarImage());
        button.DisplayStyle = ToolStripItemDisplayStyle.Image;
        button.ImageScaling = ToolStripItemImageScaling.None;
        button.Tag = t;
        button.Click += new EventHandler(ToolButton_Click);
        toolStrip.Items.Add(button);
      }
    }

    public Designer Designer
    {
      get { return designer; }
    }

    private void ToolButton_Click(object sender, EventArgs e)
    {
      designer.Document.ElementType = (Type)((ToolStripButton)sender).Tag;
      designer.Document.Action = DesignerAction.AddElement;
    }

    private void Designer_ElementSelection(object sender, ElementSelectionEventArgs e)
    {
      object[] selected = new object[e.Elements.Count];
      for (int i = 0; i < selected.Length; i++)
        selected[i] = e.Elements[i];
      propertyGrid.SelectedObjects = selected;
    }

    private void InitializeComponent()
    {
      this.designer = new Designer();
      this.toolStrip = new ToolStrip();
      this.propertyGrid = new PropertyGrid();
      this.splitter = new Splitter();
      this.SuspendLayout();
      // 
      // designer
      // 
      this.designer.AutoScroll = true;
      this.designer.BackColor = SystemColors.Window;
      this.designer.Dock = DockStyle.Fill;
      this.designer.Name = "designer";
      this.designer.ElementSelection += new ElementSelectionEventHandler(this.Designer_ElementSelection);
      // 
      // toolStrip
      // 
      this.toolStrip.Dock = DockStyle.Top;
      this.toolStrip.ImageScalingSize = new Size(40, 40);
      this.toolStrip.Name = "toolStrip";
      // 
      // propertyGrid
      // 
      this.propertyGrid.Dock = DockStyle.Right;
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.Width = 250;
      // 
      // splitter
      // 
      this.splitter.Dock = DockStyle.Right;
      // 
      // DiagramEditor
      // 
      this.ClientSize = new Size(800, 600);
      this.Controls.Add(this.designer);
      this.Controls.Add(this.splitter);
      this.Controls.Add(this.propertyGrid);
      this.Controls.Add(this.toolStrip);
      this.Name = "DiagramEditor";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Редактор диаграммы";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
