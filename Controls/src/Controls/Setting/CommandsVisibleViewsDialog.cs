/*
 * Lists every command from the main form's command helper and lets the user edit one permissions
 * list per command name. Selecting a command puts its stored list into the permissions control,
 * which edits that list directly. The apply button copies clones of the shown list onto every
 * selected command. Captions are rebuilt after loading and after applying, so the "***" marker
 * follows which lists are non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Interfaces;
using Calculation.Database;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Edits per-command permission lists. Commands that have a non-empty list are marked with
    /// "***" in the list.
    /// </summary>
    public class CommandsVisibleViewsDialog : OKCancelDialog
    {
        /// <summary>
        /// Keyed by CommandName. While a command is selected, its value is the same object as
        /// permissionsListControl1.List, so edits made in the control land here with no copy-back
        /// step.
        /// </summary>
        Dictionary<string, ObjectPermissionsList> invisibleCommands = new Dictionary<string, ObjectPermissionsList>();

        private System.ComponentModel.IContainer components = null;
        private IxsafenSplitter ixsafenSplitter1;
        private IxsafenListBox ixsafenCheckedListbox1;
        private Calculation.Configurator.Controls.PermissionsListControl permissionsListControl1;
        private IxsafenPanel ixsafenPanel1;
        public IxsafenButton ApplyButton;

        public CommandsVisibleViewsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No copy is made, so selecting and applying modify the dictionary the caller passed in.
        /// It should be set before the dialog is shown so the first captions reflect it.
        /// </summary>
        public Dictionary<string, ObjectPermissionsList> InvisibleCommands
        {
            get { return invisibleCommands; }
            set { invisibleCommands = value; }
        }

        /// <summary>
        /// Drops empty lists. Selecting a command adds an empty list for it, and those must not be
        /// saved.
        /// </summary>
        public Dictionary<string, ObjectPermissionsList> Result
        {
            get 
            {
                Dictionary<string, ObjectPermissionsList> result = new Dictionary<string, ObjectPermissionsList>();
                foreach (KeyValuePair<string, ObjectPermissionsList> item in InvisibleCommands)
                {
                    // For example, {"A": two entries, "B": empty} gives a result holding only "A".
                    if (item.Value.Count > 0)
                    {
                        // The list objects are not copied; the returned lists are the instances
                        // that were edited in the dialog.
                        result[item.Key] = item.Value;
                    }
                }
                return result;            
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Items are added with empty text; UpdateCaptions fills in every caption once all
            // items exist.
            for(int i = 0;i < ServiceManager.Instance.MainForm.commandHelper.Commands.Count;i++)
            {
                Command com = ServiceManager.Instance.MainForm.commandHelper.Commands[i];
                IxsafenListBoxItem item = new IxsafenListBoxItem("",com);
                if(com.Image != null)
                    item.ImageIndex = ixsafenCheckedListbox1.ImageList.Images.Add(com.Image,Color.Transparent);
                int j = ixsafenCheckedListbox1.Items.Add(item);
            }
            UpdateCaptions();
        }

        /// <summary>
        /// Rebuilds each caption from name and caption. For example, a command "Save" with caption
        /// "Save file" and a non-empty list becomes "*** Save - Save file". BeginUpdate and
        /// EndUpdate hold off repainting until all items change.
        /// </summary>
        void UpdateCaptions()
        {
            ixsafenCheckedListbox1.BeginUpdate();

            foreach (IxsafenListBoxItem item in ixsafenCheckedListbox1.Items)
            {
                Command com = item.Object as Command;
                string caption = com.CommandName + " - " + com.Caption;
                // Commands that were never selected have no entry, hence the ContainsKey check.
                // Entries created empty by selection get no marker.
                if (InvisibleCommands.ContainsKey(com.CommandName) && InvisibleCommands[com.CommandName].Count > 0)
                    caption = "*** " + caption;
                item.DisplayText = caption;
            }
            ixsafenCheckedListbox1.EndUpdate();
        }

        /// <summary>
        /// Shows the list for the selected command, creating an empty one if needed. The control
        /// edits that same list object in place.
        /// </summary>
        private void ixsafenCheckedListbox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ICommand command = ixsafenCheckedListbox1.SelectedValue as ICommand;
            if (command == null)
                return;
            string id = command.CommandName;

            ObjectPermissionsList p = null;
            if (InvisibleCommands.ContainsKey(id))
            {
                p = invisibleCommands[id];
            }
            else
            {
                p = new ObjectPermissionsList(User.CurrentUser);
                // Stored at once so that edits made through the control are kept. Result drops it
                // if it is still empty.
                invisibleCommands[id] = p;
            } 
            permissionsListControl1.List = p;
        }

        /// <summary>
        /// Copies the displayed permissions to every selected command. Each gets its own cloned
        /// list, so later edits to one don't change the others.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            foreach (IxsafenListBoxItem item in ixsafenCheckedListbox1.SelectedItems)
			{
                Command com = item.Object as Command;
                // Skips the command whose stored list is the one on display. This keeps it from
                // being replaced by a copy of itself, so the control goes on editing the stored
                // instance.
                if (invisibleCommands.ContainsKey(com.CommandName) && object.ReferenceEquals(invisibleCommands[com.CommandName], permissionsListControl1.List))
                    continue;
                ObjectPermissionsList p = new ObjectPermissionsList(User.CurrentUser);
                foreach (ObjectPermissions pp in permissionsListControl1.List)
                {
                  p.Add(pp.Clone() as ObjectPermissions);
                }
                invisibleCommands[com.CommandName] = p;
			}
            // Applying an empty list gives each selected command an empty list, which removes its
            // marker; Result then drops that list.
            UpdateCaptions();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The list box is added to panel1 last, so it docks first on the left. The splitter sits
        /// beside it, the apply panel takes the bottom and the permissions control fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.ixsafenCheckedListbox1 = new Calculation.BaseControls.IxsafenListBox();
            this.ixsafenSplitter1 = new Calculation.BaseControls.IxsafenSplitter();
            this.ixsafenPanel1 = new IxsafenPanel();
            this.ApplyButton = new Calculation.BaseControls.IxsafenButton();
            this.permissionsListControl1 = new Calculation.Configurator.Controls.PermissionsListControl();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckedListbox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.permissionsListControl1);
            this.panel1.Controls.Add(this.ixsafenPanel1);
            this.panel1.Controls.Add(this.ixsafenSplitter1);
            this.panel1.Controls.Add(this.ixsafenCheckedListbox1);
            this.panel1.Size = new System.Drawing.Size(976, 343);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 343);
            this.okCancelBar.Size = new System.Drawing.Size(976, 49);
            // 
            // ixsafenCheckedListbox1
            // 
            this.ixsafenCheckedListbox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.ixsafenCheckedListbox1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenCheckedListbox1.Name = "ixsafenCheckedListbox1";
            this.ixsafenCheckedListbox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ixsafenCheckedListbox1.Size = new System.Drawing.Size(340, 343);
            this.ixsafenCheckedListbox1.TabIndex = 0;
            this.ixsafenCheckedListbox1.SelectedIndexChanged += new System.EventHandler(this.ixsafenCheckedListbox1_SelectedIndexChanged);
            // 
            // ixsafenSplitter1
            // 
            this.ixsafenSplitter1.AnimationDelay = 20;
            this.ixsafenSplitter1.AnimationStep = 20;
            this.ixsafenSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.ixsafenSplitter1.ControlToHide = null;
            this.ixsafenSplitter1.ExpandParentForm = false;
            this.ixsafenSplitter1.Location = new System.Drawing.Point(340, 0);
            this.ixsafenSplitter1.Name = "ixsafenSplitter1";
            this.ixsafenSplitter1.TabIndex = 1;
            this.ixsafenSplitter1.TabStop = false;
            this.ixsafenSplitter1.UseAnimations = false;
            this.ixsafenSplitter1.VisualStyle = Calculation.BaseControls.VisualStyles.Mozilla;
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ApplyButton);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(348, 314);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(628, 29);
            this.ixsafenPanel1.TabIndex = 2;
            // 
            // ApplyButton
            // 
            this.ApplyButton.Location = new System.Drawing.Point(3, 3);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(197, 25);
            this.ApplyButton.TabIndex = 3;
            this.ApplyButton.Text = "Применить в выделенным";
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // permissionsListControl1
            // 
            this.permissionsListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.permissionsListControl1.List = null;
            this.permissionsListControl1.Location = new System.Drawing.Point(348, 0);
            this.permissionsListControl1.Name = "permissionsListControl1";
            this.permissionsListControl1.Object = null;
            this.permissionsListControl1.Size = new System.Drawing.Size(628, 314);
            this.permissionsListControl1.TabIndex = 3;
            // 
            // CommandsVisibleViewsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(976, 392);
            this.Name = "CommandsVisibleViewsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выбор закладок";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckedListbox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }

}
