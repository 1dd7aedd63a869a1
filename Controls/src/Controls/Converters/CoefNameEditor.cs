/*
 * Lets the property grid replace a coefficient's name by picking from the property templates of
 * the coefficient's chapter. CoeffNameEditor casts the edited instance to Coefficient, builds
 * CoefNameDialog from its KoefChapter and, on OK, returns the Name that the dialog's Selected
 * takes from the chosen PropertyTemplate; on any other result the old value comes back unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
  /// <summary>
  /// Modal property editor that replaces a coefficient's name with one picked from the template
  /// names of its chapter.
  /// </summary>
  class CoeffNameEditor : UITypeEditor
  {
    /// <summary>
    /// Selected is read inside the using block, so it is taken before the dialog is disposed;
    /// Cancel or closing the window returns the value unchanged.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      Coefficient cf = context.Instance as Coefficient;
      // The edited instance must be a Coefficient whose chapter is a KoefChapter; otherwise the
      // dialog constructor gets null and throws.
      using (CoefNameDialog src_dlg = new CoefNameDialog((cf as ObjectBase).Chapter as  KoefChapter))
      if (src_dlg.ShowDialog() == DialogResult.OK)
      {
        // Selected is null when OK is pressed with no row chosen, and that null becomes the new
        // value.
        return src_dlg.Selected;
      }
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
      return false;
    }

    public override void PaintValue(PaintValueEventArgs e)
    {
      Rectangle bounds = e.Bounds;
      bounds.Width --;
      bounds.Height --;
      e.Graphics.DrawRectangle(System.Drawing.SystemPens.WindowFrame, bounds);
    }
  }

  public class CoefNameDialog : OKCancelDialog
  {
    private DevExpress.XtraEditors.ListBoxControl ixsafenListBox;
    protected override void Dispose( bool disposing )
      {
        if( disposing)
        {
          if (components != null) 
            {
            components.Dispose();
            }
        }
        base.Dispose( disposing );
      }

    private System.ComponentModel.IContainer components = null;

    public CoefNameDialog(KoefChapter chapter)
    {
      InitializeComponent();
      // Templates appear in the order chapter.Properties yields them, and templates with equal
      // names each get their own row.
      foreach (PropertyTemplate pt in chapter.Properties)
      {
        this.ixsafenListBox.Items.Add(pt);
      }
    }

    public string Selected
    {
      get
      {
        // Only PropertyTemplate objects are added by the constructor, so a selected item always
        // converts to a template and its Name.
        if (this.ixsafenListBox.SelectedItem != null)
          return (this.ixsafenListBox.SelectedItem as PropertyTemplate).Name;
        else
          return null;
      }
    }
    private void InitializeComponent()
    {
      this.ixsafenListBox = new DevExpress.XtraEditors.ListBoxControl();
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox)).BeginInit();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.ixsafenListBox);
      this.panel1.Size = new System.Drawing.Size(292, 354);
      // 
      // okCancelBar
      // 
      this.okCancelBar.Location = new System.Drawing.Point(0, 354);
      // 
      // ixsafenListBox
      // 
      this.ixsafenListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ixsafenListBox.Location = new System.Drawing.Point(0, 0);
      this.ixsafenListBox.Name = "ixsafenListBox";
      this.ixsafenListBox.Size = new System.Drawing.Size(292, 354);
      this.ixsafenListBox.TabIndex = 0;
      // 
      // CoefNameDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(292, 403);
      this.Name = "CoefNameDialog";
      this.Text = "Коэфициенты";
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
