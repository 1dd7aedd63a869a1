/*
 * Lists the permission entries of the current row and lets the user add, remove and edit them.
 * OnAfterSetObjects rebuilds the list from the row's Permissions and then binds the check box and
 * the user text box to the selected entry. A selection change rebinds both editors, and edits from
 * either editor go through OnChanged, which marks the row as changed. The list has to be rebuilt
 * before anything is selected or bound, because selection reads the entry back from the list
 * item's value. The three text boxes at the top are bound by property name in InitializeComponent
 * and have no code here.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;

#endregion

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    /// <summary>
    /// Edits the permission entries of the current row. Add and remove change the row's own list,
    /// and the two editors on the right edit the selected entry.
    /// </summary>
    [ToolboxItem(false)]
	public class PermissionEditor : FormUserControl
	{

        /// <summary>
        /// Each item holds one permission entry as its value, and Selected reads that value back.
        /// </summary>
        private IxsafenListBox ixsafenListBox3;
        private IxsafenButton bRemove;
        private IxsafenButton bAdd;
        private PropertyTextBox propertyTextBox;
        private ObjectPermissionsList list = null;
        private PropertyCheckBox propertyCheckBox2;
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
        private FormTextBox formTextBox3;
        private IContainer components = null;
         

		public PermissionEditor()
		{
            InitializeComponent();

            // Sets the first visibility and button state before any objects are assigned.
            UpdateControls1();
		}

        private void bAdd_Click(object sender, System.EventArgs e)
        {
            ObjectPermissions perm = new ObjectPermissions();
            this.Row.AddPermision(perm);

            // The list is rebuilt before selecting, because the new entry has to be in the list to
            // be selected. Selecting it then loads it into the editors through the selection
            // handler.
            UpdatePermControls();

            ixsafenListBox3.SelectedValue = perm;
        }
        /// <summary>
        /// Both editors' Changed handlers end here. The base handling runs before the row flag is
        /// set.
        /// </summary>
        public override void OnChanged()
        {
            base.OnChanged();
            // Edits only change entries inside the row's permission list, so the row itself is
            // flagged as changed here.
            if (!Row.IsChanged) Row.IsChanged = true;
        }
        private void bRemove_Click(object sender, System.EventArgs e)
        {
            // Selected is null when nothing is chosen. UpdateStatus keeps the remove button
            // disabled in that case.
            this.Row.RemovePermision(this.Selected);
            UpdatePermControls();
        }
        private void ixsafenListBox3_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateControls1();
        }

        public override void OnAfterSetObjects()
        {
            base.OnAfterSetObjects();
            // Rebuild first, then bind the editors to whatever is selected after the rebuild.
            UpdatePermControls();
            UpdateControls1();
        }
        /// <summary>
        /// Returns null when no row is set. UpdatePermControls then leaves the list empty.
        /// </summary>
        public ObjectPermissionsList List
        {
            get
            {
                if (this.Row != null)
                    return this.Row.Permissions;
                else
                    return null;
            }
        }
        private void UpdateStatus()
        {
            // Adding needs a row to hold the entry. Removing needs a selected entry.
            bAdd.Enabled = this.Row != null;
            bRemove.Enabled = this.ixsafenListBox3.SelectedItem != null;
        }
        public void UpdatePermControls()
        {
            // Clearing the items drops the selection. Callers that want an entry selected set it
            // afterwards, as bAdd_Click does.
            ixsafenListBox3.Items.Clear();
            if (List != null)
            {
                // Items are created with a null first argument, so the image list is emptied to
                // match the rebuilt items.
                ixsafenListBox3.Images.Images.Clear();
                foreach (ObjectPermissions p in List)
                {
                    // The entry itself is stored as the item value, which is what Selected and the
                    // SelectedValue assignment in bAdd_Click work with.
                    IxsafenListBoxItem pi = new IxsafenListBoxItem(null, p);
                    ixsafenListBox3.Items.Add(pi);
                }
            }
            UpdateStatus();
        }
        public void UpdateControls1()
        {
            // Editors are shown whenever a row exists, even with nothing selected. In that case
            // they are bound to null.
            propertyCheckBox2.Visible = this.Row != null;
            propertyTextBox.Visible = this.Row != null;

			propertyCheckBox2.SetObject(Selected);
			propertyTextBox.SetObject(Selected);
            UpdateStatus();
        }
        /// <summary>
        /// Null when nothing is selected or when the selected value is not an ObjectPermissions,
        /// because of the "as" cast. Both editors then get null through SetObject.
        /// </summary>
        public ObjectPermissions Selected
        {
            get
            {
                return ixsafenListBox3.SelectedValue as ObjectPermissions;
            }
        }
        private void propertyTextBox_Changed(object sender, System.EventArgs e)
        {
            // Repaints the list so the selected entry's display picks up the edited user.
            ixsafenListBox3.Refresh();
            OnChanged();
        }
        private void propertyCheckBox2_Changed(object sender, System.EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The check box edits the property named "Commit" and the text box edits "User" of
        /// whatever entry SetObject gives them. Event handlers are wired only for the list's
        /// selection change, the two buttons and the two editors' Changed events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.formTextBox1 = new FormTextBox();
            this.formTextBox2 = new FormTextBox();
            this.formTextBox3 = new FormTextBox();
            this.ixsafenListBox3 = new IxsafenListBox();
            this.bRemove = new IxsafenButton();
            this.bAdd = new IxsafenButton();
            this.propertyTextBox = new PropertyTextBox();
            this.propertyCheckBox2 = new PropertyCheckBox();
            ((ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
            ((ISupportInitialize)(this.propertyCheckBox2.Properties)).BeginInit();
            this.SuspendLayout();
            this.formTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox1.EnabledEditor = true;
            this.formTextBox1.Hidded = false;
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox1.Location = new System.Drawing.Point(14, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropertyImage = null;
            this.formTextBox1.PropName = "Permission_Name";
            this.formTextBox1.SetOnChange = false;
            this.formTextBox1.Size = new System.Drawing.Size(543, 40);
            this.formTextBox1.TabIndex = 0;
            this.formTextBox1.VisibleEditor = true;
            this.formTextBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox2.EnabledEditor = true;
            this.formTextBox2.Hidded = false;
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox2.Location = new System.Drawing.Point(14, 60);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropertyImage = null;
            this.formTextBox2.PropName = "Permission_Caption";
            this.formTextBox2.SetOnChange = false;
            this.formTextBox2.Size = new System.Drawing.Size(543, 40);
            this.formTextBox2.TabIndex = 1;
            this.formTextBox2.VisibleEditor = true;
            this.formTextBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox3.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox3.EnabledEditor = true;
            this.formTextBox3.Hidded = false;
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox3.Location = new System.Drawing.Point(14, 106);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropertyImage = null;
            this.formTextBox3.PropName = "Permission_Description";
            this.formTextBox3.SetOnChange = false;
            this.formTextBox3.Size = new System.Drawing.Size(543, 40);
            this.formTextBox3.TabIndex = 2;
            this.formTextBox3.VisibleEditor = true;
            this.ixsafenListBox3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.ixsafenListBox3.Location = new System.Drawing.Point(14, 180);
            this.ixsafenListBox3.Name = "ixsafenListBox3";
            this.ixsafenListBox3.Size = new System.Drawing.Size(268, 238);
            this.ixsafenListBox3.TabIndex = 12;
            this.ixsafenListBox3.SelectedIndexChanged += new EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
            this.bRemove.Image = Calculation.Controls.Properties.Resources.bRemove_Values_Image;
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bRemove.Location = new System.Drawing.Point(39, 154);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 13;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new EventHandler(this.bRemove_Click);
            this.bAdd.Image = Calculation.Controls.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(17, 154);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 15;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new EventHandler(this.bAdd_Click);
            this.propertyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyTextBox.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox.LabelPosition = PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox.Location = new System.Drawing.Point(288, 216);
            this.propertyTextBox.Name = "propertyTextBox";
            this.propertyTextBox.PropName = "User";
            this.propertyTextBox.Size = new System.Drawing.Size(269, 20);
            this.propertyTextBox.TabIndex = 16;
            this.propertyTextBox.Changed += new EventHandler(this.propertyTextBox_Changed);
            this.propertyCheckBox2.Location = new System.Drawing.Point(288, 180);
            this.propertyCheckBox2.Name = "propertyCheckBox2";
            this.propertyCheckBox2.PropCaption = "Разрешить";
            this.propertyCheckBox2.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox2.Properties.ReadOnly = false;
            this.propertyCheckBox2.PropName = "Commit";
            this.propertyCheckBox2.Size = new System.Drawing.Size(232, 19);
            this.propertyCheckBox2.TabIndex = 14;
            this.propertyCheckBox2.Changed += new EventHandler(this.propertyCheckBox2_Changed);
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.ixsafenListBox3);
            this.Controls.Add(this.bRemove);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.propertyTextBox);
            this.Controls.Add(this.propertyCheckBox2);
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.MinimumDialogSize = new System.Drawing.Size(577, 421);
            this.Name = "PermissionEditor";
            this.Size = new System.Drawing.Size(577, 421);
            ((ISupportInitialize)(this.ixsafenListBox3)).EndInit();
            ((ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
