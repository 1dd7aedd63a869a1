using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// List of strings. Unless ReadOnly, a double click (or F2) edits the selected string in
    /// place; Enter keeps the edit and raises Changed, Escape drops it.
    /// </summary>
    public class IxsafenEditableListBox : UserControl
    {
        private readonly ListBox listBox = new ListBox();
        private readonly TextBox editBox = new TextBox();
        private readonly List<string> items = new List<string>();

        public IxsafenEditableListBox()
        {
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, e);
            listBox.DoubleClick += (s, e) => BeginEdit();
            listBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.F2) BeginEdit(); };
            editBox.Visible = false;
            editBox.KeyDown += EditBox_KeyDown;
            editBox.Leave += (s, e) => EndEdit(true);
            Controls.Add(editBox);
            Controls.Add(listBox);
        }

        public event EventHandler SelectedIndexChanged;

        public event EventHandler Changed;

        public bool ReadOnly { get; set; }

        /// <summary>
        /// The strings of the list; setting it (null clears) fills the list anew.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> Items
        {
            get { return items; }
            set
            {
                items.Clear();
                if (value != null) items.AddRange(value);
                Fill();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get { return listBox.SelectedIndex; }
            set { listBox.SelectedIndex = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedValue
        {
            get { return listBox.SelectedIndex < 0 ? null : items[listBox.SelectedIndex]; }
            set { listBox.SelectedIndex = value == null ? -1 : items.IndexOf(value); }
        }

        public void RemoveItem(int index)
        {
            items.RemoveAt(index);
            listBox.Items.RemoveAt(index);
        }

        public void InsertItem(int index, string item)
        {
            items.Insert(index, item);
            listBox.Items.Insert(index, item);
        }

        private void Fill()
        {
            listBox.BeginUpdate();
            listBox.Items.Clear();
            foreach (string s in items)
                listBox.Items.Add(s);
            listBox.EndUpdate();
        }

        private void BeginEdit()
        {
            int index = listBox.SelectedIndex;
            if (ReadOnly || index < 0) return;
            editBox.Bounds = listBox.GetItemRectangle(index);
            editBox.Text = items[index];
            editBox.Tag = index;
            editBox.Visible = true;
            editBox.BringToFront();
            editBox.Focus();
        }

        private void EndEdit(bool keep)
        {
            if (!editBox.Visible) return;
            editBox.Visible = false;
            int index = (int)editBox.Tag;
            if (keep && index < items.Count && items[index] != editBox.Text)
            {
                items[index] = editBox.Text;
                listBox.Items[index] = editBox.Text;
                Changed?.Invoke(this, EventArgs.Empty);
            }
            listBox.Focus();
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) EndEdit(true);
            else if (e.KeyCode == Keys.Escape) EndEdit(false);
        }
    }
}
