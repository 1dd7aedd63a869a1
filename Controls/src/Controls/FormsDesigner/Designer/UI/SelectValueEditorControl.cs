using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls;
using DevExpress.XtraEditors;

namespace Calculation.Controls.FormsDesigner.Designer.UI
{
    /// <summary>
    /// Drop-down list of the objects found for a FormObjectControl; a double click or Enter takes
    /// the chosen object into the control and closes the popup.
    /// </summary>
    public class SelectValueEditorControl : UserControl
    {
        private ListBox listBox;
        private ObjectBaseList rows;

        public SelectValueEditorControl()
        {
            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.DoubleClick += new EventHandler(listBox_DoubleClick);
            listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);
            Controls.Add(listBox);
        }

        public FormObjectControl Control { get; set; }

        public ObjectBaseList Rows
        {
            get { return rows; }
            set
            {
                rows = value;
                listBox.BeginUpdate();
                try
                {
                    listBox.Items.Clear();
                    if (rows != null)
                    {
                        foreach (ObjectBase row in rows)
                            listBox.Items.Add(row);
                    }
                }
                finally
                {
                    listBox.EndUpdate();
                }
            }
        }

        private void SelectCurrent()
        {
            Row row = listBox.SelectedItem as Row;
            if (row == null || Control == null) return;
            PopupContainerControl popup = Parent as PopupContainerControl;
            if (popup != null && popup.OwnerEdit != null) popup.OwnerEdit.ClosePopup();
            Control.SelectObject(row);
        }

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            SelectCurrent();
        }

        private void listBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) SelectCurrent();
        }
    }
}
