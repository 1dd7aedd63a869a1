/*
 * Lays out a fixed 572x242 editor panel with three stacked text boxes, labels on top, tagged with
 * the property names FormCaption, Name and SelectedChapter.
 */
using System;
using Calculation.Controls.FormsDesigner.Controls;
using Service;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
  public class FormulaFormControlEditor : FormUserControl
  {
    private FormTextBox formTextBox1;
    private FormTextBox formTextBox2;
    private FormTextBox formTextBox3;
    private System.ComponentModel.IContainer components = null;

    public FormulaFormControlEditor()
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
    /// Layout is suspended while the boxes are set up and resumed at the end; the boxes sit at y
    /// 14, 78 and 144, so 64 and 66 pixels apart.
    /// </summary>
    private void InitializeComponent()
    {
      this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox2 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox3 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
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
      this.formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
      this.formTextBox1.Location = new System.Drawing.Point(14, 14);
      this.formTextBox1.Name = "formTextBox1";
      this.formTextBox1.PropertyImage = null;
      this.formTextBox1.PropName = "FormCaption";
      this.formTextBox1.SetOnChange = false;
      this.formTextBox1.Size = new System.Drawing.Size(517, 40);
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
      this.formTextBox2.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
      this.formTextBox2.Location = new System.Drawing.Point(14, 78);
      this.formTextBox2.Name = "formTextBox2";
      this.formTextBox2.PropertyImage = null;
      this.formTextBox2.PropName = "Name";
      this.formTextBox2.SetOnChange = false;
      this.formTextBox2.Size = new System.Drawing.Size(517, 40);
      this.formTextBox2.TabIndex = 1;
      this.formTextBox2.VisibleEditor = true;
      // 
      // formTextBox3
      // 
      this.formTextBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox3.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox3.EnabledEditor = true;
      this.formTextBox3.Hidded = false;
      this.formTextBox3.Index = 0;
      this.formTextBox3.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
      this.formTextBox3.Location = new System.Drawing.Point(14, 144);
      this.formTextBox3.Name = "formTextBox3";
      this.formTextBox3.PropertyImage = null;
      this.formTextBox3.PropName = "SelectedChapter";
      this.formTextBox3.SetOnChange = false;
      this.formTextBox3.Size = new System.Drawing.Size(517, 40);
      this.formTextBox3.TabIndex = 2;
      this.formTextBox3.VisibleEditor = true;
      // 
      // FormulaFormControlEditor
      // 
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.formTextBox3);
      this.Controls.Add(this.formTextBox2);
      this.Controls.Add(this.formTextBox1);
      this.MinimumDialogSize = new System.Drawing.Size(572, 242);
      this.Name = "FormulaFormControlEditor";
      this.Size = new System.Drawing.Size(572, 242);
      this.ResumeLayout(false);
    }
  }
}
