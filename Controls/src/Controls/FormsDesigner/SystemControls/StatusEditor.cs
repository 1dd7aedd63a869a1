/*
 * Builds a 589x416 status editor panel with three left-labelled text boxes for Status_Name,
 * Status_Caption and StatusImage, then a color selector for Status_Color beside a matching label,
 * in rows 26 pixels apart.
 */
using System;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Filters;
using Interfaces;
using Service;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
  public class StatusEditor : FormUserControl
  {
    private FormTextBox formTextBox1;
    private FormTextBox formTextBox2;
    private FormTextBox formTextBox15;
    private FormColorSelector formColorSelector1;
    private FormLabel formLabel1;
    private System.ComponentModel.IContainer components = null;

    public StatusEditor()
    {
      InitializeComponent();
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
    /// The label at x 16 and the selector at x 226 share row y 92, and the selector ends at x 576
    /// like the text boxes above.
    /// </summary>
    private void InitializeComponent()
    {
      this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox2 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox15 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formColorSelector1 = new Calculation.Controls.FormsDesigner.Controls.FormColorSelector();
      this.formLabel1 = new Calculation.Controls.FormsDesigner.Controls.FormLabel();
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
      this.formTextBox1.PropName = "Status_Name";
      this.formTextBox1.SetOnChange = false;
      this.formTextBox1.Size = new System.Drawing.Size(560, 20);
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
      this.formTextBox2.PropName = "Status_Caption";
      this.formTextBox2.SetOnChange = false;
      this.formTextBox2.Size = new System.Drawing.Size(560, 20);
      this.formTextBox2.TabIndex = 1;
      this.formTextBox2.VisibleEditor = true;
      // 
      // formTextBox15
      // 
      this.formTextBox15.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox15.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox15.EnabledEditor = true;
      this.formTextBox15.Hidded = false;
      this.formTextBox15.Index = 0;
      this.formTextBox15.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox15.Location = new System.Drawing.Point(16, 66);
      this.formTextBox15.Name = "formTextBox15";
      this.formTextBox15.PropName = "StatusImage";
      this.formTextBox15.SetOnChange = false;
      this.formTextBox15.Size = new System.Drawing.Size(560, 20);
      this.formTextBox15.TabIndex = 12;
      this.formTextBox15.VisibleEditor = true;
      // 
      // formColorSelector1
      // 
      this.formColorSelector1.BackColor = System.Drawing.Color.Transparent;
      this.formColorSelector1.Hidded = false;
      this.formColorSelector1.Index = 0;
      this.formColorSelector1.Location = new System.Drawing.Point(226, 92);
      this.formColorSelector1.Name = "formColorSelector1";
      this.formColorSelector1.PropName = "Status_Color";
      this.formColorSelector1.Size = new System.Drawing.Size(350, 20);
      this.formColorSelector1.TabIndex = 13;
      // 
      // formLabel1
      // 
      this.formLabel1.AutoSize = true;
      this.formLabel1.BackColor = System.Drawing.Color.Transparent;
      this.formLabel1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
      this.formLabel1.ControlText = "Status_Color";
      this.formLabel1.DataMode = false;
      this.formLabel1.Hidded = false;
      this.formLabel1.Index = 0;
      this.formLabel1.Location = new System.Drawing.Point(16, 92);
      this.formLabel1.Name = "formLabel1";
      this.formLabel1.PropName = "Status_Color";
      this.formLabel1.Size = new System.Drawing.Size(185, 20);
      this.formLabel1.TabIndex = 14;
      // 
      // StatusEditor
      // 
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.formLabel1);
      this.Controls.Add(this.formColorSelector1);
      this.Controls.Add(this.formTextBox15);
      this.Controls.Add(this.formTextBox2);
      this.Controls.Add(this.formTextBox1);
      this.MinimumDialogSize = new System.Drawing.Size(589, 416);
      this.Name = "StatusEditor";
      this.Size = new System.Drawing.Size(589, 416);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
