/*
 * Edits a string property as rich text in a modal RictTextEditor dialog and hands back the
 * dialog's Rtf text.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
  class ConfigInfoEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      using (RictTextEditor editor = new RictTextEditor())
      {
        // A value that is not a string makes this cast throw; the dialog's result is ignored, so
        // its Rtf comes back however the dialog is closed.
        editor.Rtf = (string)value;
        editor.AskSave = false;
        editor.ShowDialog();
        return editor.Rtf;
      }
    }
  }
}
