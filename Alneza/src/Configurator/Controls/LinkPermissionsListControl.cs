/*
 * Edits a LinkPermissionsList: a list box shows each LinkPermissions entry by its ToString text,
 * and five property editors bind to the selected entry. Assigning List rebuilds the rows. Add,
 * remove and paste change the assigned collection and rebuild the rows. Selecting a row rebinds
 * the editors through UpdateControls1 before SelectionChanged is raised. Copy and paste move a
 * whole list through the clipboard helper.
 */
using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Database;

namespace Calculation.Configurator.Controls
{
    public partial class LinkPermissionsListControl : UserControl
    {
        LinkPermissionsList list;

        public LinkPermissionsListControl()
        {
            InitializeComponent();
        }

        public LinkPermissionsList List
        {
            get { return list; }
            set
            {
                list = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Ôóíêöèÿ äîáàâëåíèÿ ñâÿçè
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            var permissions = new LinkPermissions();
            List.Add(permissions);
            UpdateControls();
            OnChanged();
            // The entry is selected only after the rebuild, because UpdateControls clears every
            // row.
            ixsafenListBox3.SelectedValue = permissions;
        }

        /// <summary>
        /// Îáíîâëåíèå äîñòóïíîñòè ñâÿçè
        /// </summary>
        private void UpdateStatus()
        {
            bAdd.Enabled = true;
            bRemove.Enabled = ixsafenListBox3.SelectedItem != null;
        }

        /// <summary>
        /// Îáíîâëåíèå ñïèñêà
        /// </summary>
        public void UpdateControls()
        {
            ixsafenListBox3.Items.Clear();
            if (List != null)
            {
                ixsafenListBox3.Images.Images.Clear();
                foreach (var link in List)
                {
                    // Every entry gets a row, and the row carries the entry as its value so that
                    // Selected can map the row back to the entry.
                    IxsafenListBoxItem item = new IxsafenListBoxItem(link.ToString(), link);
                    ixsafenListBox3.Items.Add(item);
                }
            }
            UpdateStatus();
        }

        /// <summary>
        /// Îáíîâëåíèå ñâºéñòâ
        /// </summary>
        public void UpdateControls1()
        {
            // The editors bind to the properties Edit, Delete, View, Select and User, as set in
            // the designer; Selected is null when no row is selected.
            propertyCheckBox1.SetObject(Selected);
            propertyCheckBox2.SetObject(Selected);
            propertyCheckBox7.SetObject(Selected);
            propertyCheckBox8.SetObject(Selected);
            propertyTextBox.SetObject(Selected);
            UpdateStatus();
        }

        /// <summary>
        /// Âûäàë òåêóùóþ ñâÿçü
        /// </summary>
        public LinkPermissions Selected
        {
            get { return ixsafenListBox3.SelectedValue as LinkPermissions; }
        }

        /// <summary>
        /// Ôóíêöèÿ óäàëåíèÿ ñâÿçè
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            // bRemove is enabled only while a row is selected, so Selected names an entry here.
            List.Remove(Selected);
            UpdateControls();
            OnChanged();
        }

        /// <summary>
        /// Ôóíêöèÿ âûáîðà ñâÿçè
        /// </summary>
        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls1();
            OnSelectionChanged();
        }

        public event EventHandler Changed;
        public void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;
        public void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private void bPaste_Click(object sender, EventArgs e)
        {
            // This local list hides the field, so List below still reaches the field through the
            // property; if the clipboard holds no LinkPermissionsList, nothing is added.
            var list = Calculation.Controls.ClipboardHelper.GetObject(typeof(LinkPermissionsList)) as LinkPermissionsList;
            if (list != null)
            {
                foreach (LinkPermissions item in list)
                {
                    // Pasted entries are added after the existing ones, with no check for entries
                    // already present.
                    List.Add(item);
                }
            }
            // The rows are rebuilt even when nothing was pasted.
            UpdateControls();
        }

        private void bCopy_Click(object sender, EventArgs e)
        {
            // The whole list goes to the clipboard, not only the selected entry.
            Calculation.Controls.ClipboardHelper.SetToClipboard(List);
        }
    }
}
