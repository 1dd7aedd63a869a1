/*
 * Edits the permission entries of several property templates at once. Entries at the same position
 * in each template's Permissions list are treated as one logical entry. Assigning Properties
 * rebuilds the list box from the first template's entries. Selecting an item gathers the matching
 * entry from every template into SelectedList, which the check boxes and the text box are given.
 * Add, remove and paste change every template in step and then rebuild the list, so positions stay
 * aligned. When templates hold different numbers of entries, the list stays empty and the edit
 * buttons are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using Calculation.Controls;

namespace Calculation.Configurator.Controls
{
    public partial class PropertyPermissionsListControl : UserControl
    {
        public PropertyPermissionsListControl()
        {
            InitializeComponent();
        }

        PropertyTemplateList properties;

        public PropertyTemplateList Properties
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Representative template whose entries the list box shows; positions in its Permissions
        /// list are used to index every other template.
        /// </summary>
        PropertyTemplate PropertyTemplate
        {
            get
            {
                if (Properties != null && Properties.Count > 0)
                    return Properties[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// Appends one new entry to every template so their counts stay equal, then rebuilds the
        /// list and selects the new last entry of the first template.
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            if (Properties != null && Properties.Count > 0)
                foreach (PropertyTemplate pi in Properties)
                {
                    PropertyPermissions p = new PropertyPermissions();
                    pi.Permissions.Add(p);
                }
            UpdateControls();
            if (PropertyTemplate != null)
                ixsafenListBox3.SelectedValue = PropertyTemplate.Permissions.LastOrDefault();
        }

        void UpdateStatus()
        {
            bAdd.Enabled = true;
            // Removal needs a selected item, while adding is always enabled.
            bRemove.Enabled = ixsafenListBox3.SelectedItem != null;
        }

        public void UpdateControls()
        {
            // The selection is saved before the items are cleared and restored after refilling, so
            // it survives a rebuild while the same object is still listed.
            var o = ixsafenListBox3.SelectedValue;
            ixsafenListBox3.Items.Clear();
            if (Properties == null) return;
            // -2 means no template seen yet; it takes the first template's count and drops to -1
            // on any mismatch. Counts 3,3,2 give 3, then 3, then -1. An empty Properties leaves
            // -2, so the buttons are shown over an empty list.
            int count = -2;
            foreach (PropertyTemplate pi in Properties)
            {
                if (count == -2)
                    count = pi.Permissions.Count;
                if (count != pi.Permissions.Count)
                    count = -1;
            }
            if (count != -1)
            {
                if (PropertyTemplate != null)
                {
                    ixsafenListBox3.Images.Images.Clear();
                    foreach (PropertyPermissions p in PropertyTemplate.Permissions)
                    {
                        IxsafenListBoxItem item = new IxsafenListBoxItem(p.ToString(), p);
                        ixsafenListBox3.Items.Add(item);
                    }
                }
                ixsafenListBox3.SelectedValue = o;
                bAdd.Visible = true;
                bRemove.Visible = true;
                bCopy.Visible = true;
                bPaste.Visible = true;
            }
            else
            {
                // With mixed counts, entries cannot be matched by position, so the editing buttons
                // are hidden.
                bAdd.Visible = false;
                bRemove.Visible = false;
                bCopy.Visible = false;
                bPaste.Visible = false;
            }
            UpdateStatus();
        }

        /// <summary>
        /// Passes the aligned entries from every template to each editor, and refreshes the button
        /// state.
        /// </summary>
        public void UpdateControls1()
        {
            propertyCheckBox1.SetObjects(SelectedList);
            propertyCheckBox2.SetObjects(SelectedList);
            propertyCheckBox7.SetObjects(SelectedList);
            propertyTextBox.SetObjects(SelectedList);
            UpdateStatus();
        }

        public PropertyPermissions Selected
        {
            get
            {
                return ixsafenListBox3.SelectedValue as PropertyPermissions;
            }
        }

        public PropertyPermissionsList SelectedList
        {
            get
            {
                PropertyPermissionsList res = new PropertyPermissionsList();
                if (PropertyTemplate != null)
                {
                    // The selected entry's position in the first template is read from every
                    // template; index 1 picks the second entry of each. With no selection or an
                    // unlisted entry, the index is -1 and the result stays empty.
                    int index = PropertyTemplate.Permissions.IndexOf(Selected);
                    if (index != -1)
                        foreach (PropertyTemplate pi in Properties)
                        {
                            PropertyPermissions p = pi.Permissions[index];
                            res.Add(p);
                        }
                }
                return res;
            }
        }

        private void bRemove_Click(object sender, EventArgs e)
        {
            // Removes the entry at the selected position from every template, keeping their counts
            // aligned, then rebuilds the list.
            int index = PropertyTemplate.Permissions.IndexOf(Selected);
            foreach (PropertyTemplate pi in Properties)
            {
                PropertyPermissions p = pi.Permissions[index];
                pi.Permissions.Remove(p);
            }
            UpdateControls();
        }

        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Editors are rebound to the new selection first, then SelectionChanged subscribers
            // are notified.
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

        private void propertyTextBox_Changed(object sender, EventArgs e)
        {
            // Rebuilds the list so item captions, taken from each entry's ToString, are
            // regenerated after the text edit.
            UpdateControls();
        }

        private void bCopy_Click(object sender, EventArgs e)
        {
            // Only the first template's entries are copied.
            if (PropertyTemplate != null)
                ClipboardHelper.SetToClipboard(PropertyTemplate.Permissions);
        }

        private void bPaste_Click(object sender, EventArgs e)
        {
            PropertyPermissionsList p = ClipboardHelper.GetObject(typeof(PropertyPermissionsList)) as PropertyPermissionsList;
            if (p != null && Properties != null)
            {
                foreach (PropertyPermissions pi in p)
                {
                    foreach (PropertyTemplate ppi in Properties)
                    {
                        // Each template receives its own Clone result rather than sharing the
                        // pasted object, and pasted entries go after the existing ones.
                        ppi.Permissions.Add(pi.Clone());
                    }
                }
            }
            UpdateControls();
        }

    }
}
