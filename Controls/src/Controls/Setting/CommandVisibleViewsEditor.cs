using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Edits the permission lists of commands through CommandsVisibleViewsDialog.
    /// </summary>
    public class CommandVisibleViewsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CommandsVisibleViewsDialog dlg = new CommandsVisibleViewsDialog();
            Dictionary<string, ObjectPermissionsList> dict = value as Dictionary<string, ObjectPermissionsList>;
            if (dict != null)
                dlg.InvisibleCommands = new Dictionary<string, ObjectPermissionsList>(dict);
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.Result;
            return value;
        }
    }
}
