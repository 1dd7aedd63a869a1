/*
 * Edits a status schema: two text boxes bind Schema_Name and Schema_Caption through PropName, and
 * a diagram view shows the schema's statuses. OnAfterSetObjects binds the diagram only for a
 * StatusSchemaRow. Diagram edits are forwarded to OnChanged, and OnBeforeSave writes the diagram's
 * objects through its DesignerDocument.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Filters;
using Service;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
  /// <summary>
  /// Schema name and caption, plus a diagram of the schema's statuses.
  /// </summary>
  public class StatusSchemaEditor : FormUserControl
  {
    private FormTextBox formTextBox1;
    private FormTextBox formTextBox2;
    private IxsafenDataDesignerView designer;
    private System.ComponentModel.IContainer components = null;

    public StatusSchemaEditor()
    {
      InitializeComponent();

      List<Prop> props = new List<Prop>();
      props.Add(new Prop("Status_Caption", false));
      props.Add(new Prop("Status_Name", false));      

      // Diagram edits raise OnChanged, so the form sees the panel as modified.
      designer.designer.Changed += new EventHandler(Designer_Changed);
    }

    private void Designer_Changed(object sender, EventArgs e)
    {
      OnChanged();
    }

    public override void OnAfterSetObjects()
    {
      base.OnAfterSetObjects();

      LinkList list = new LinkList();

      // Only a StatusSchemaRow binds the diagram. For any other row its Chapter stays null.
      if (Row is StatusSchemaRow)
      {
        // The chapter is looked up in the active part by the GuidHelper.Status key.
        designer.Chapter = Part.ActivePart.FindChapter(GuidHelper.Status);
        // Chapter and Row are both set before RefreshControl.
        designer.Row = this.Row;

        designer.RefreshControl();
      }
    }

    /// <summary>
    /// The diagram objects are saved after the base handler, without checking e.Cancel.
    /// </summary>
    public override void OnBeforeSave(System.ComponentModel.CancelEventArgs e)
    {
      base.OnBeforeSave(e);
      // The type check guards the cast; with any other document type nothing is saved here.
      if (designer.designer.Document is Alneza.DiagramNet.DesignerDocument)
        (designer.designer.Document as Alneza.DiagramNet.DesignerDocument).SaveObjects();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The diagram is anchored on all four sides, so it grows with the panel while the text boxes
    /// stretch only sideways. Its commands are limited to adding rows and links, removing, and
    /// selecting all.
    /// </summary>
    private void InitializeComponent()
    {
      this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox2 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.designer = new Calculation.Controls.IxsafenDataDesignerView();
      ((System.ComponentModel.ISupportInitialize)(this.designer)).BeginInit();
      this.SuspendLayout();
      // 
      // formTextBox1
      // 
      this.formTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox1.EnabledEditor = true;
      this.formTextBox1.Hidded = false;
      this.formTextBox1.Index = 0;
      this.formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox1.Location = new System.Drawing.Point(16, 14);
      this.formTextBox1.Name = "formTextBox1";
      this.formTextBox1.PropertyImage = null;
      this.formTextBox1.PropName = "Schema_Name";
      this.formTextBox1.SetOnChange = false;
      this.formTextBox1.Size = new System.Drawing.Size(613, 20);
      this.formTextBox1.TabIndex = 0;
      this.formTextBox1.VisibleEditor = true;
      // 
      // formTextBox2
      // 
      this.formTextBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox2.EnabledEditor = true;
      this.formTextBox2.Hidded = false;
      this.formTextBox2.Index = 0;
      this.formTextBox2.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox2.Location = new System.Drawing.Point(16, 40);
      this.formTextBox2.Name = "formTextBox2";
      this.formTextBox2.PropertyImage = null;
      this.formTextBox2.PropName = "Schema_Caption";
      this.formTextBox2.SetOnChange = false;
      this.formTextBox2.Size = new System.Drawing.Size(613, 20);
      this.formTextBox2.TabIndex = 1;
      this.formTextBox2.VisibleEditor = true;
      // 
      // designer
      // 
      this.designer.AddMode = false;
      this.designer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.designer.AutoScroll = true;
      this.designer.Chapter = null;
      this.designer.Location = new System.Drawing.Point(16, 76);
      this.designer.Name = "designer";
      this.designer.OpenCardForAllSelected = false;
      this.designer.OpenCardModal = true;
      this.designer.SetNewAsChild = false;
      this.designer.ShowCreateDialog = true;
      this.designer.ShowHaveParent = false;
      this.designer.ShowStatus = true;
      this.designer.ShowToolbar = true;
      this.designer.Size = new System.Drawing.Size(613, 439);
      this.designer.TabIndex = 2;
      this.designer.UseCachedObject = false;
      this.designer.UseCachedRows = true;
      this.designer.VisibleCommands = ((Calculation.Controls.VisibleDesignerCommandEnum)(((Calculation.Controls.VisibleDesignerCommandEnum.AddRow | Calculation.Controls.VisibleDesignerCommandEnum.AddLink) 
            | Calculation.Controls.VisibleDesignerCommandEnum.Remove) 
            | Calculation.Controls.VisibleDesignerCommandEnum.SelectAll));
      // 
      // StatusSchemaEditor
      // 
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.formTextBox2);
      this.Controls.Add(this.formTextBox1);
      this.Controls.Add(this.designer);
      this.MinimumDialogSize = new System.Drawing.Size(632, 518);
      this.Name = "StatusSchemaEditor";
      this.Size = new System.Drawing.Size(632, 518);
      ((System.ComponentModel.ISupportInitialize)(this.designer)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
