using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Edits the ';'-separated names of hidden card tabs through CardVisibleViewsDialog.
    /// </summary>
    public class CardVisibleViewsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CardVisibleViewsDialog dlg = new CardVisibleViewsDialog();
            dlg.InVisibleCardViews = new List<string>(Convert.ToString(value).Split(';'));
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.Result;
            return value;
        }
    }
}
