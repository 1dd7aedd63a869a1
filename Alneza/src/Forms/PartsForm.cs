/*
 * Dockable panel that shows the part list in a tree, adds the part commands to a toolbar and a
 * menu, and handles them by command name in Execute, Status and CanShowInContextMenu. Opening a
 * part loads it, makes it DataSchema.Instance.ActivePart and shows or creates the ContentForm
 * document window, while closing clears ActivePart. Status offers add, remove, edit and reload
 * only while no part is active, and shows every command except Part_Open only to administrators.
 * GetBuilder persists the active part's id, and LoadConfiguration restores it after CustomizeParts
 * has rebound the tree. Each change to the part list ends with CustomizeParts so the tree shows
 * the new list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Dialogs;
using Calculation.Controls;
using Calculation.Service;
using Service;

using Interfaces;
using Calculation.Interfaces;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace Calculation.Forms
{
    public class PartsForm : IxsafenToolWindow
	{
		private Calculation.BaseControls.IxsafenLabel lDescription;
		private DevExpress.XtraEditors.PanelControl header;
        private Calculation.Controls.PartsTree partsTree;
        private IContainer components = null;

        /// <summary>
        /// Builds only the controls; unlike the BaseForm constructor it sets no docking, commands,
        /// toolbar or image.
        /// </summary>
        public PartsForm() : base()
        {
            InitializeComponent();
        }

        public PartsForm(BaseForm form) : base(form)
		{
			InitializeComponent();
            DockableAreas = DockAreas.AllExceptDocumented;
            ShowCloseButton = false;

            Bar itr = ServiceManager.Instance.MainForm.FindToolStrip("QuickOptions");
            Point qpt = new Point(itr.DockCol, itr.DockRow);
            // The new Parts toolbar is placed at the dock column and row of the existing
            // QuickOptions toolbar.
            Bar tr = form.AddToolStrip("Parts", "Разделы", qpt);

            // cmd is the parent menu entry; each sub-command below hangs under its menu button,
            // appears on toolbar tr and is handled by this form.
            Command cmd = AddCommand1("Parts", "Разделы", null,
                false, true, "Help", null, false, null, null, false, null, null, this);


            Command subCmd = AddCommand("Part_Add", "Добавить раздел", "book_add.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);

            subCmd = AddCommand("Part_Remove", "Удалить раздел", "book_remove.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);
            subCmd = AddCommand("Part_Edit", "Редактировать раздел", "book_config.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);
            subCmd = AddCommand("Part_Open", "Открыть раздел", "book_write.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);
            subCmd = AddCommand("Part_Close", "Закрыть раздел", "book_close.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);
            subCmd = AddCommand("Part_Reload", "Обновить разделы", "book_reload.png",
                true, cmd.GetMenuButton(), true, null, true, tr, this);
            subCmd = AddCommand("Confige", "Конфигуратор", "Config.png", 
                true,true, cmd.GetMenuButton(), true, null, true, tr, this);


            Bitmap img = ImageHelper.LoadImage(GetType(), "Calculation.Resources.Part.png");

            this.Image = img;
        }

        protected override PersistStringBuilder GetBuilder()
        {
            PersistStringBuilder builder = base.GetBuilder();

            if (DataSchema.Instance.ActivePart != null)
            {
                // Stored as text; LoadConfiguration parses it back with int.Parse, so a
                // non-numeric value would throw there.
                builder.Properties.Add("ActivePart.Id", DataSchema.Instance.ActivePart.Id.ToString());
            }

            return builder;
        }

        public override void LoadConfiguration(PersistStringBuilder builder)
        {
            // The tree is rebound before restoring the selection so SelectedPart can refer to a
            // part in the current list.
            CustomizeParts();

            if (builder != null)
            {
                if (builder.Properties.ContainsKey("ActivePart.Id"))
                {
                    int id = int.Parse(builder.Properties["ActivePart.Id"]);

                    Part part = DataSchema.Instance.Parts.FindById(id) as Part;
                    // A part deleted since the configuration was saved is not found, and then no
                    // part is activated.
                    if (part != null)
                    {
                        // Same order as OpenPart (load, then make active), but no ContentForm is
                        // opened here.
                        part.Load();

                        partsTree.SelectedPart = part;
                        DataSchema.Instance.ActivePart = part;

                        // When CheckTasks is set, a marker and the current stack trace are logged
                        // before the task manager is initialized.
                        if (TaskManager.Instance.CheckTasks)
                        {
                            LogManager.Add("TaskManager.Instance");
                            LogManager.Add(Environment.StackTrace);
                            TaskManager.Instance.Init();
                        }
                    }
                }
            }
        }

        internal void CustomizeParts()
        {
            partsTree.Parts = DataSchema.Instance.Parts;
            partsTree.UpdateTree();
            // Cleared because the tree was rebuilt; partsTree1_AfterSelect fills it again for the
            // selected part.
            lDescription.Text = "";
        }

        public Part SelectedPart
        {
            get { return partsTree.SelectedPart; }
            set { partsTree.SelectedPart = value; }
        }

        public void OpenPart(Part part)
        {
            // A null selection is ignored; Status also disables Part_Open when nothing is
            // selected.
            if (part == null) return;

            part.Load();

            DataSchema.Instance.ActivePart = part;

            OpenContentForm();

            if (TaskManager.Instance.CheckTasks)
            {
                LogManager.Add("TaskManager.Instance");
                LogManager.Add(Environment.StackTrace);
                TaskManager.Instance.Init();
            }
        }

        public void OpenContentForm()
        {
            // Only one ContentForm is kept: an existing one is made visible without reassigning
            // its Part, while a new one takes the active part before it is docked.
            IxsafenToolWindow w = (form as MainForm).GetApplication(typeof(ContentForm));
            if (w == null)
            {
                w = new ContentForm(form);
                w.Part = DataSchema.Instance.ActivePart;

                (form as MainForm).AddDockControl(w, DockState.Document);
                w.Refresh();
            }
            else
                w.Visible = true;

            // Refreshes command states, since several depend on whether ActivePart is set.
            form.UpdateStatus();
        }

        public override bool Execute(ICommand sender)
        {
            string commandName = sender.CommandName;

            switch (commandName)
            {
                case "Part_Add":
                    Part part = new Part();
                    PartDialog dialog = new PartDialog(part);

                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // The part only gets an id, the IsNew flag and a place in the list after
                        // the dialog returns OK; Cancel leaves the list and the database
                        // untouched.
                        part.ObjectId = Guid.NewGuid();

                        part.IsNew = true;

                        DataSchema.Instance.Parts.Add(part as DBObject);
                        DatabaseHelper.Connector.SavePart(part);

                        CustomizeParts();
                    }
                    dialog.Dispose();
                    return true;
                case "Part_Remove":
                    // Removal from the list and deletion from the database happen only when the
                    // user answers Yes.
                    if (IxsafenMessage.ShowQuestion("Удалить часть") == MessageResult.Yes)
                    {

                        DataSchema.Instance.Parts.Remove(SelectedPart);
                        DatabaseHelper.Connector.DeleteObject(SelectedPart);

                        CustomizeParts();
                    }
                    return true;
                case "Part_Edit":
                    part = new Part();
                    // The dialog edits a copy, so Cancel leaves SelectedPart unchanged; on OK the
                    // fields are copied back and saved.
                    part.CopyDataFields(SelectedPart, CopyFieldsMode.NewObject);
                    dialog = new PartDialog(part);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        SelectedPart.CopyDataFields(part, CopyFieldsMode.NewObject);

                        DatabaseHelper.Connector.SavePart(SelectedPart);

                        CustomizeParts();
                    }
                    dialog.Dispose();
                    return true;
                case "Part_Open":
                    OpenPart(SelectedPart);
                    return true;
                case "Part_Close":
                    // Closes any open content window and clears the active part, which again
                    // enables add, remove, edit and reload in Status.
                    IxsafenToolWindow w = (form as MainForm).GetApplication(typeof(ContentForm));
                    if (w != null)
                        w.Close();

                    DataSchema.Instance.ActivePart = null;

                    form.UpdateStatus();

                    return true;
                case "Part_Reload":
                    // Re-reads the part list before rebinding the tree.
                    DataSchema.Instance.UpdateParts();
                    CustomizeParts();
                    return true;

                case "Confige":
                    ConfiguratorForm cf = new ConfiguratorForm(form);
                    cf.Part = DataSchema.Instance.ActivePart;
                    cf.Config = DataSchema.Instance.ActivePart.Config;
                    (form as MainForm).AddDockControl(cf, DockState.Document);
                    return true;
            }

            return false;
        }

        public override bool CanShowInContextMenu(ICommand sender)
        {
            // Each listed command appears in the context menu only when it is visible, enabled and
            // the tree has focus; Confige and unknown names return false.
            string commandName = sender.CommandName;

            switch (commandName)
            {
                case "Part_Add":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;

                case "Part_Close":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;

                case "Part_Edit":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;

                case "Part_Open":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;

                case "Part_Reload":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;

                case "Part_Remove":
                    return sender.Visible && sender.Enabled && ActiveControl == partsTree;
            }

            return false;
        }

        public override bool Status(ICommand sender)
        {
            string commandName = sender.CommandName;

            bool isVisible = false;
            bool isActive = false;

            // Administrator rights decide visibility; a null CurrentUser counts as a
            // non-administrator.
            bool isSU = User.CurrentUser != null && User.CurrentUser.IsAdmin;

            // Each known command gets Enabled and Visible and returns true; any other name returns
            // false and its state is left as is.
            switch (commandName)
            {
                case "Part_Add":
                    isVisible = isSU;
                    isActive = DataSchema.Instance != null && DataSchema.Instance.ActivePart == null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
                case "Part_Remove":
                    isVisible = isSU;
                    // Remove and Edit also need a selected part, because Execute acts on
                    // SelectedPart.
                    isActive = DataSchema.Instance != null && SelectedPart != null && DataSchema.Instance.ActivePart == null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
                case "Part_Edit":
                    isVisible = isSU;
                    isActive = DataSchema.Instance != null && SelectedPart != null && DataSchema.Instance.ActivePart == null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
                case "Part_Open":
                    // Part_Open is the only command visible to non-administrators.
                    isVisible = true;
                    isActive = DataSchema.Instance != null && SelectedPart != null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
                case "Part_Close":
                    isVisible = isSU;
                    isActive = DataSchema.Instance != null && DataSchema.Instance.ActivePart != null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
                case "Part_Reload":
                    isVisible = isSU;
                    isActive = DataSchema.Instance != null && DataSchema.Instance.ActivePart == null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;

                case "Confige":
                    isVisible = isSU;
                    isActive = DataSchema.Instance != null && DataSchema.Instance.ActivePart != null;
                    sender.Enabled = isActive;
                    sender.Visible = isVisible;
                    return true;
            }

            return false;
        }

        private void partsTree1_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            // Selection changes command states, since Remove, Edit and Open depend on
            // SelectedPart.
            form.UpdateStatus();

            if (SelectedPart != null)
                lDescription.Text = SelectedPart.Description;
            else
                lDescription.Text = "";
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The header docks at the bottom and the tree fills the rest; the label's designer text is
        /// replaced by CustomizeParts or the AfterSelect handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lDescription = new Calculation.BaseControls.IxsafenLabel();
            this.header = new DevExpress.XtraEditors.PanelControl();
            this.partsTree = new Calculation.Controls.PartsTree();
            ((System.ComponentModel.ISupportInitialize)(this.header)).BeginInit();
            this.header.SuspendLayout();
            this.SuspendLayout();
            // 
            // lDescription
            // 
            this.lDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lDescription.Location = new System.Drawing.Point(0,0);
            this.lDescription.Name = "lDescription";
            this.lDescription.Size = new System.Drawing.Size(361,81);
            this.lDescription.TabIndex = 1;
            this.lDescription.Text = "123";
            // 
            // header
            // 
            this.header.Controls.Add(this.lDescription);
            this.header.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.header.Location = new System.Drawing.Point(0,309);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(361,81);
            this.header.TabIndex = 3;
            // 
            // partsTree
            // 
            this.partsTree.AutoScroll = true;
            this.partsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.partsTree.EnableDragDrop = true;
            this.partsTree.HotTracking = true;
            this.partsTree.ImageIndex = 0;
            this.partsTree.ImageKey = "";
            this.partsTree.Indent = 19;
            this.partsTree.LineColor = System.Drawing.Color.Black;
            this.partsTree.Location = new System.Drawing.Point(0,0);
            this.partsTree.MultiSelect = true;
            this.partsTree.Name = "partsTree";
            this.partsTree.Parts = null;
            this.partsTree.SelectedPart = null;
            this.partsTree.ShowCheckBoxes = false;
            this.partsTree.ShowLines = true;
            this.partsTree.ShowNodeToolTips = true;
            this.partsTree.ShowPlusMinus = true;
            this.partsTree.Size = new System.Drawing.Size(361,309);
            this.partsTree.TabIndex = 4;
            this.partsTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.partsTree1_AfterSelect);
            // 
            // PartsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.partsTree);
            this.Controls.Add(this.header);
            this.Name = "PartsForm";
            this.Size = new System.Drawing.Size(361, 390);
            this.TabText = "Части";
            this.Controls.SetChildIndex(this.header, 0);
            this.Controls.SetChildIndex(this.partsTree, 0);
            ((System.ComponentModel.ISupportInitialize)(this.header)).EndInit();
            this.header.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
