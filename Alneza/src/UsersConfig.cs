/*
 * Lets the user edit a list of users and user groups as a tree with a property grid beside it. The
 * Users setter links each user to its group and passes the list to the tree. Toolbar commands,
 * dispatched by name through Execute, add groups and users, mark them deleted, open a user card,
 * edit permissions or put users in the briefcase. Status enables commands from the current
 * selection. Nothing reaches the database until the form closes with OK, when OnClosed deletes,
 * inserts or saves each object.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Calculation.Controls.Converters;
using Service;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Forms;
using Calculation.Controls;
using Calculation.Interfaces;
using Calculation.Controls.Dialogs;

namespace Calculation
{
    /// <summary>
    /// Конфигуратор пользователей
    /// </summary>
    public class UsersConfig : BaseForm, ICommandManager
    {
        /// <summary>
        /// Holds both groups and users, and groups are looked up in it by id. Removal commands only
        /// set Deleted on its objects, and OnClosed later acts on that flag.
        /// </summary>
        private DBObjectList users;

        private System.ComponentModel.IContainer components = null;
        private UsersTree usersTree;
        private IxsafenPropertyGrid ixsafenPropertyGrid;
        private CollapsibleSplitter collapsibleSplitter1;
        private OKCancelBar okCancelBar;

        public UsersConfig()
        {
            // Creates usersTree and the property grid, which the line after the command setup and
            // every handler use, so it must run first.
            InitializeComponent();

            // The top-level command has no bar, and the toolbar created next holds the buttons.
            // Every command passes this as its handler, so Execute and Status receive them by
            // CommandName.
            Command cmdMain = AddCommand("Chapter", "Разделы", null, false, null, false, null, false, null, this);
            Bar bToolStrip = AddToolStrip("Chapter", "Разделы", new System.Drawing.Point(0, 1));
            AddCommand("Users_AddGroup", "Добавить группу", LoadImage("UsersAdd.png"), false, null, false, null, true, bToolStrip, this);
            AddCommand("Users_RemoveGroup", "Удалить группу", LoadImage("UsersDelete.png"), false, null, false, null, true, bToolStrip, this);
            AddCommand("Users_AddUser", "Добавить пользователя", LoadImage("User-Add.png"), true, false, null, false, null, true, bToolStrip, this);
            AddCommand("Users_RemoveUser", "Удалить пользователя", LoadImage("User-Delete.png"), false, null, false, null, true, bToolStrip, this);
            AddCommand("OpenUser", "Открыть карточку пользователя", LoadImage("Card24.png"), false, null, false, null, true, bToolStrip, this);
            AddCommand("Users_Briefcase", "В портфель", LoadImage("briefcase_into.png"), false, null, false, null, true, bToolStrip, this);
            AddCommand("Users_Permissions", "Разрешения", LoadImage("shield_preferences.png"), false, null, false, null, true, bToolStrip, this);

            usersTree.MultiSelect = true;
            // Hides the inherited main menu, so these commands are reached through the toolbar.
            mainMenu.Visible = false;
        }

        public DBObjectList Users
        {
            get
            {
                return users;
            }
            // Groups are Users too, since the permissions case stores a selected group in a User
            // variable. For a user with GroupId 5, the object with id 5 becomes its Group only if
            // it is a UsersGroup. If it is missing or not a group, Group is left unchanged, and
            // GroupId 0 is skipped.
            set
            {
                users = value;
                foreach (User u in users)
                {
                    if (u.GroupId != 0)
                    {
                        UsersGroup g = users.FindById(u.GroupId) as UsersGroup;
                        if (g != null)
                            u.Group = g;
                    }
                }
                // Handed to the tree only after the group links are set.
                usersTree.Users = users;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Any dialog result other than OK writes nothing to the database, although edits stay
            // on the in-memory objects.
            if (DialogResult == DialogResult.OK)
            {
                foreach (User g in Users)
                {
                    // Each object is committed on its own, so a failure is shown with the object's
                    // caption and the loop moves on to the rest.
                    try
                    {
                        if (g.Deleted)
                            DatabaseHelper.Connector.DeleteObject(g);
                        else
                        {
                            // Unchanged, existing objects are skipped, so closing with OK and no
                            // edits saves nothing.
                            if (g.IsNew || g.IsChanged)
                                g.Save(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        IxsafenMessage.ShowError("Не удалось сохранить изменения для '" + g.Caption + "':" + Environment.NewLine + ex.Message);
                    }
                }
                // Runs once after the loop, even if some objects failed to save.
                DataSchema.Instance.UpdateAllUsers();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Returns true for every command name, whether or not it is handled here.
        /// </summary>
        public override bool Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "OpenUser":
                    User user = usersTree.SelectedUser;
                    // Opens the card only when the selected user has an attached UserObject. With
                    // a group or no selection, nothing happens.
                    if (user != null && user.UserObject != null)
                        CardForm.Execute(user.UserObject, false);
                    return true;

                case "Users_Permissions":
                    user = usersTree.SelectedUser;
                    // Falls back to the selected group, so permissions can be edited for a group
                    // as well as a single user.
                    if (user == null)
                        user = usersTree.SelectedUsersGroup;

                    if (user != null)
                    {
                        Calculation.Dialogs.UserPermissionsDialog dlg = new Calculation.Dialogs.UserPermissionsDialog(Database.Part.ActivePart.Config, user);
                        dlg.ShowDialog();
                        dlg.Dispose();
                    }
                    return true;

                case "Users_AddGroup":
                    UsersGroup newGroup = new UsersGroup();
                    // The group gets an id and is flagged new straight away, so OnClosed inserts
                    // it.
                    newGroup.Id = newGroup.GenerateId();
                    newGroup.UserCaption = "Новая группа";
                    newGroup.IsNew = true;
                    Users.Add(newGroup);

                    // The tree is rebuilt before the selection is set, so a node for the new
                    // object exists when SelectedTag looks for it.
                    usersTree.UpdateTree();
                    UpdateStatus();

                    usersTree.SelectedTag = newGroup;
                    usersTree.ScrollToNode(usersTree.SelectedNode);

                    return true;

                case "Users_RemoveGroup":
                    UsersGroup delGroup = usersTree.SelectedUsersGroup;
                    if (IxsafenMessage.ShowQuestion("Вы действительно хотите удалить группу '" + delGroup.Caption + "' вместе со всеми пользователями?") == MessageResult.Yes)
                    {
                        // Users of the group are matched by GroupId and marked too. The property
                        // grid is then cleared, because its object may now be marked deleted.
                        delGroup.Deleted = true;

                        foreach (User u in Users)
                        {
                            if (u.GroupId == delGroup.Id)
                                u.Deleted = true;
                        }

                        usersTree.UpdateTree();
                        UpdateStatus();
                        ixsafenPropertyGrid.SelectedObject = null;
                    }

                    return true;

                case "Users_AddUser":
                    UsersGroup group = usersTree.SelectedUsersGroup;
                    User newUser = new User();
                    newUser.IsNew = true;
                    // Status enables this command only while a group is selected, so the new user
                    // joins that group.
                    newUser.Group = group;
                    newUser.UserCaption = "Новый пользователь";
                    Users.Add(newUser);

                    usersTree.UpdateTree();
                    UpdateStatus();

                    usersTree.SelectedTag = newUser;
                    usersTree.ScrollToNode(usersTree.SelectedNode);

                    return true;

                case "Users_RemoveUser":
                    UsersGroup delGroup2 = usersTree.SelectedUsersGroup;

                    // The question lists the caption of each selected item on its own line, so the
                    // user sees exactly what will be marked.
                    string usersList = "Вы действительно хотите удалить пользователей:";
                    foreach(DBObject o in usersTree.SelectedUsers)
                    {
                        usersList += Environment.NewLine + o.Caption;
                    }

                    if (IxsafenMessage.ShowQuestion(usersList) == MessageResult.Yes)
                    {
                        foreach (DBObject u in usersTree.SelectedUsers)
                        {
                            u.Deleted = true;
                        }

                        usersTree.UpdateTree();
                        UpdateStatus();
                        ixsafenPropertyGrid.SelectedObject = null;
                    }

                    return true;

                case "Users_Briefcase":
                    foreach (IxsafenTreeNode node in usersTree.Selection)
                    {
                        // Nodes whose tag is not a User are skipped.
                        User boundUser = node.Tag as User;
                        if (boundUser != null)
                            BriefcaseManager.Instance.Add(boundUser);
                    }
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Only the four add and remove commands are updated here. OpenUser, Users_Briefcase and
        /// Users_Permissions keep the enabled state they already have.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "Users_AddGroup":
                    sender.Enabled = true;
                    sender.Visible = true;
                    return true;

                case "Users_RemoveGroup":
                    sender.Enabled = usersTree.SelectedUsersGroup != null;
                    sender.Visible = true;
                    return true;

                case "Users_AddUser":
                    sender.Enabled = usersTree.SelectedUsersGroup != null;
                    sender.Visible = true;
                    return true;

                case "Users_RemoveUser":
                    // Counts all selected users, since the tree allows multi-select.
                    sender.Enabled = usersTree.SelectedUsers.Count > 0;
                    sender.Visible = true;
                    return true;
            }
            return true;
        }

        private void usersTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            // The grid edits the object bound to the selected node, or shows nothing when no node
            // is selected. UpdateStatus then re-evaluates the toolbar for the new selection.
            if (usersTree.SelectedNode != null)
                ixsafenPropertyGrid.SelectedObject = usersTree.SelectedNode.Tag;
            else
                ixsafenPropertyGrid.SelectedObject = null;

            ixsafenPropertyGrid.ExpandAllGridItems();
            UpdateStatus();
        }

        private void ixsafenPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // The selected tag is saved before UpdateTree and restored after it, so the same
            // object stays selected once the tree is rebuilt to show the edited values, such as a
            // renamed caption.
            object idObj = usersTree.SelectedTag;

            usersTree.UpdateTree();

            usersTree.SelectedTag = idObj;
        }


        /// <summary>
        /// Disposes the designer container, then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.okCancelBar = new Calculation.BaseControls.OKCancelBar();
            this.usersTree = new Calculation.Controls.Converters.UsersTree();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.ixsafenPropertyGrid = new Calculation.Controls.IxsafenPropertyGrid();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenPropertyGrid);
            this.panel1.Controls.Add(this.collapsibleSplitter1);
            this.panel1.Controls.Add(this.usersTree);
            this.panel1.Controls.Add(this.okCancelBar);
            this.panel1.Size = new System.Drawing.Size(917, 526);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar.Location = new System.Drawing.Point(0, 477);
            this.okCancelBar.Name = "okCancelBar";
            this.okCancelBar.SetDefaultButtons = true;
            this.okCancelBar.ShowAdd = false;
            this.okCancelBar.ShowApply = false;
            this.okCancelBar.Size = new System.Drawing.Size(917, 49);
            this.okCancelBar.TabIndex = 0;
            this.okCancelBar.YPos = -1;
            // 
            // usersTree
            // 
            this.usersTree.AllowDrop = true;
            this.usersTree.AutoScroll = true;
            this.usersTree.CheckChild = true;
            this.usersTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.usersTree.EnableDragDrop = true;
            this.usersTree.HotTracking = true;
            this.usersTree.ImageIndex = 0;
            this.usersTree.ImageKey = "";
            this.usersTree.Indent = 19;
            this.usersTree.LineColor = System.Drawing.Color.Black;
            this.usersTree.Location = new System.Drawing.Point(0, 0);
            this.usersTree.MultiSelect = true;
            this.usersTree.Name = "usersTree";
            this.usersTree.SelectedUser = null;
            this.usersTree.SelectedUsersGroup = null;
            this.usersTree.ShowCheckBoxes = false;
            this.usersTree.ShowLines = true;
            this.usersTree.ShowNodeToolTips = true;
            this.usersTree.ShowPlusMinus = true;
            this.usersTree.ShowUsers = true;
            this.usersTree.Size = new System.Drawing.Size(272, 477);
            this.usersTree.TabIndex = 1;
            this.usersTree.Users = null;
            this.usersTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.usersTree_AfterSelect);
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.usersTree;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(272, 0);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 2;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
            // 
            // ixsafenPropertyGrid
            // 
            this.ixsafenPropertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.ixsafenPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPropertyGrid.Location = new System.Drawing.Point(280, 0);
            this.ixsafenPropertyGrid.Name = "ixsafenPropertyGrid";
            this.ixsafenPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.ixsafenPropertyGrid.Renderer = toolStripSystemRenderer1;
            this.ixsafenPropertyGrid.Size = new System.Drawing.Size(637, 477);
            this.ixsafenPropertyGrid.SpliterSet = false;
            this.ixsafenPropertyGrid.TabIndex = 3;
            this.ixsafenPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.ixsafenPropertyGrid_PropertyValueChanged);
            // 
            // UsersConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(917, 573);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "UsersConfig";
            this.Text = "Конфигуратор";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
