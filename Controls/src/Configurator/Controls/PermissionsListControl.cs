/*
 * Edits a set of ObjectPermissions entries held either by an ObjectBase (Object) or by a
 * standalone ObjectPermissionsList (List), and whenever Object is not null it is used instead of
 * List in every add, remove, copy, paste and refresh. UpdateControls rebuilds the list box from
 * that source and puts the previous selection back. Picking an entry runs UpdateControls1, which
 * binds every check box and the user text box to that entry and then raises SelectionChanged. Add,
 * remove and paste change the source first and rebuild the list after it. Copy and paste move the
 * whole set through the clipboard as an ObjectPermissionsList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;

using Calculation.Interfaces;

namespace Calculation.Configurator.Controls
{
    public partial class PermissionsListControl : UserControl
    {
        /// <summary>
        /// Owner whose permissions are edited; while it is set, list is ignored.
        /// </summary>
        ObjectBase obj;
        ObjectPermissionsList list;

        public PermissionsListControl()
        {
            InitializeComponent();

            // The check boxes are named by their property before an entry is selected and bound.
            foreach (PropertyCheckBox box in new[] { propertyCheckBox1, propertyCheckBox2, propertyCheckBox3, propertyCheckBox5, propertyCheckBox6, propertyCheckBox7, propertyCheckBox8 })
                box.Properties.Caption = System.ComponentModel.TypeDescriptor.GetProperties(typeof(ObjectPermissions))[box.PropName].DisplayName;
        }


        /// <summary>
        /// Setting either source rebuilds the list box at once, so the control never shows a stale
        /// set.
        /// </summary>
        public ObjectBase Object
        {
            get { return this.obj; }
            set
            {
                this.obj = value;
                UpdateControls();
            }
        }

        public ObjectPermissionsList List
        { 
            get { return this.list; }
            set
            {
                this.list = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// The rebuild has to run before the selection is set, because the new entry has no list
        /// item until UpdateControls adds one.
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            ObjectPermissions per = new ObjectPermissions();
            if (Object != null)
            Object.AddPermision(per);
            else
                List.Add(per);

            UpdateControls();
            ixsafenListBox3.SelectedValue = per;
        }

        /// <summary>
        /// Remove is enabled only while an entry is selected; Add is always enabled.
        /// </summary>
        private void UpdateStatus()
        {
            bAdd.Enabled = true;

            bRemove.Enabled = ixsafenListBox3.SelectedItem != null;
        }

        public void UpdateControls()
        {
            // The selected value is saved before Items.Clear and assigned again after the rebuild,
            // so refreshing does not drop the user's current entry.
            object sel = ixsafenListBox3.SelectedValue;

            ixsafenListBox3.Items.Clear();
            if (Object != null)
            {
                ixsafenListBox3.Images.Images.Clear();

                foreach (ObjectPermissions i in Object.Permissions)
                {
                    // Each item shows the entry's ToString and carries the entry itself as its
                    // value, which is what Selected reads back.
                    IxsafenListBoxItem item = new IxsafenListBoxItem(i.ToString(), i);
                    this.ixsafenListBox3.Items.Add(item);
                }

            }

            else if (List != null)
            {
                ixsafenListBox3.Images.Images.Clear();

                foreach (ObjectPermissions i in List)
                {
                    IxsafenListBoxItem item = new IxsafenListBoxItem(i.ToString(), i);
                    this.ixsafenListBox3.Items.Add(item);
                }
            }

            ixsafenListBox3.SelectedValue = sel;

            UpdateStatus();
        }

        /// <summary>
        /// Binds every editor to Selected, which is null when nothing is selected.
        /// </summary>
        public void UpdateControls1()
        {
            propertyCheckBox1.SetObject(Selected);
            propertyCheckBox2.SetObject(Selected);
            propertyCheckBox3.SetObject(Selected);
            propertyCheckBox8.SetObject(Selected);

            propertyCheckBox5.SetObject(Selected);
            propertyCheckBox6.SetObject(Selected);
            propertyCheckBox7.SetObject(Selected);

            propertyTextBox.SetObject(Selected);

            UpdateStatus();
        }

        /// <summary>
        /// Null when no item is selected or when the selected value is not an ObjectPermissions.
        /// </summary>
        public ObjectPermissions Selected
        {
            get { return ixsafenListBox3.SelectedValue as ObjectPermissions; }
        }

        /// <summary>
        /// The button is reachable only with a selection, since UpdateStatus disables it otherwise.
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            if (Object != null)
                Object.RemovePermision(Selected);
            else
                List.Remove(Selected);
            UpdateControls();
        }

        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls1();

            this.OnSelectionChanged();
        }

        public event EventHandler Changed;
        public void OnChanged()
        {
            if (Changed != null)
                Changed.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;

        public void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the list so that item captions, taken from each entry's ToString, are
        /// recomputed after the user field is edited.
        /// </summary>
        private void propertyTextBox_Changed(object sender, EventArgs e)
        {
          
                UpdateControls();
        }

        /// <summary>
        /// Copies the whole set, not just the selected entry.
        /// </summary>
        private void bCopy_Click(object sender, EventArgs e)
        {
            if (Object != null)
                ClipboardHelper.SetToClipboard(Object.Permissions);
            else
                ClipboardHelper.SetToClipboard(List);

        }

        /// <summary>
        /// Pasted entries are appended to the existing ones; if the clipboard does not hold an
        /// ObjectPermissionsList, s is null and nothing is added, but the list is still rebuilt.
        /// </summary>
        private void bPaste_Click(object sender, EventArgs e)
        {
            var s = ClipboardHelper.GetObject(typeof(ObjectPermissionsList)) as ObjectPermissionsList;
            if (s != null)
                foreach (var c in s)
                {
                    if (Object != null)
                        Object.AddPermision(c);
                    else
                        List.Add(c);
                }
            UpdateControls();

        }

       
    }
}
