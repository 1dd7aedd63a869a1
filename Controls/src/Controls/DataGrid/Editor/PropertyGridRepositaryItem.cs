/*
 * A button-edit repository item that attaches a handler to its own ButtonPressed event when it is
 * constructed. Every button press in an editor built from this item therefore reaches
 * PropertyGridRepositaryItem_ButtonPressed.
 */
#region Using Directives

using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;

using DevExpress.Data;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;

#endregion

namespace Calculation.Controls.DataGrid.Editor
{
    /// <summary>
    /// Button layout, text editing and other behavior come from RepositoryItemButtonEdit.
    /// </summary>
    class PropertyGridRepositaryItem : DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit
    {
        public PropertyGridRepositaryItem()
        {

            this.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(PropertyGridRepositaryItem_ButtonPressed);

        }

        void PropertyGridRepositaryItem_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {


        }
    }
}
