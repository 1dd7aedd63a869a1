using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Lets the user pick one or more objects out of a given list.
    /// </summary>
    public class SelectionDialog : OKCancelDialog
    {
        private ListBox listBox;
        private ObjectBaseList objects;
        private bool showAll = false;

        public SelectionDialog(ObjectBaseList objs)
        {
            objects = objs ?? new ObjectBaseList();
            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.FormattingEnabled = true;
            listBox.Format += (sender, e) => e.Value = (e.ListItem as DBObject).Caption;
            listBox.DoubleClick += (sender, e) => { if (listBox.SelectedItem != null) DialogResult = DialogResult.OK; };
            panel1.Controls.Add(listBox);
            ClientSize = new System.Drawing.Size(400, 360);
            Text = "Выбор";
            MultiSelect = false;
            FillList();
        }

        public bool MultiSelect
        {
            get { return listBox.SelectionMode == SelectionMode.MultiExtended; }
            set { listBox.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        /// <summary>
        /// False hides the clone versions and offers only the base rows.
        /// </summary>
        public bool ShowAll
        {
            get { return showAll; }
            set
            {
                showAll = value;
                FillList();
            }
        }

        /// <summary>
        /// The selected objects, in list order.
        /// </summary>
        public DBObjectList SelectedRows
        {
            get
            {
                DBObjectList list = new DBObjectList();
                foreach (object item in listBox.SelectedItems)
                    list.Add(item as DBObject);
                return list;
            }
        }

        private void FillList()
        {
            listBox.BeginUpdate();
            listBox.Items.Clear();
            foreach (ObjectBase obj in objects)
            {
                if (!showAll && obj.Version == VersionType.Version) continue;
                listBox.Items.Add(obj);
            }
            listBox.EndUpdate();
        }
    }
}
