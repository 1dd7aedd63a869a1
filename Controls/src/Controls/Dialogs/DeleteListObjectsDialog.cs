using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Asks to confirm the deletion of a list of objects; the user may uncheck some of them.
    /// </summary>
    public class DeleteListObjectsDialog : OKCancelDialog
    {
        private CheckedListBox listBox;

        public DeleteListObjectsDialog(DBObjectList objects)
        {
            listBox = new CheckedListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.CheckOnClick = true;
            listBox.FormattingEnabled = true;
            listBox.Format += (sender, e) => e.Value = (e.ListItem as DBObject).Caption;
            foreach (DBObject obj in objects)
                listBox.Items.Add(obj, true);
            panel1.Controls.Add(listBox);
            ClientSize = new System.Drawing.Size(400, 300);
            Text = "Удалить объекты?";
        }

        /// <summary>
        /// The checked objects, in list order.
        /// </summary>
        public DBObjectList CheckedObjects
        {
            get
            {
                DBObjectList list = new DBObjectList();
                foreach (object item in listBox.CheckedItems)
                    list.Add(item as DBObject);
                return list;
            }
        }

        /// <summary>
        /// The objects confirmed for deletion, or null when the user cancels or unchecks them all.
        /// </summary>
        public static DBObjectList Execute(DBObjectList objects)
        {
            using (DeleteListObjectsDialog dlg = new DeleteListObjectsDialog(objects))
            {
                if (dlg.ShowDialog() != DialogResult.OK) return null;
                DBObjectList list = dlg.CheckedObjects;
                return list.Count > 0 ? list : null;
            }
        }
    }
}
