/*
 * Shows and edits the permission entries of a card's single object: a list box names each entry by
 * its user, and the property grid beside it edits the selected entry. ShowView reloads the object
 * for non-cached cards, rebuilds the list through UpdateList and binds the grid to the selection.
 * Changing the list selection rebinds the grid and refreshes command state. Grid edits reveal
 * Apply and Cancel, and Apply saves the object between CheckOut and CheckIn. Both buttons end by
 * reloading the view and reselecting the entry by user id. The Add and Remove bar commands change
 * the permission collection directly and, for non-cached cards, save it at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using Service;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Permissions tab: lists the per-user permission entries of exactly one object and is shown
    /// only to administrators. Adding and removing are bar commands. Edits to an entry are saved
    /// with Apply.
    /// </summary>
    public class PermissionsCardView : BaseCardView
    {
        /// <summary>
        /// Both buttons are created only by the constructor with init true. The parameterless
        /// constructor leaves them null.
        /// </summary>
        private ToolStripButton ApplyButton;
        private ToolStripButton CancelButton;
        private CollapsibleSplitter collapsibleSplitter1;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Edits one ObjectPermissions entry at a time, the one selected in listbox.
        /// </summary>
        private IxsafenPropertyGrid pgLinkProps;
        private BarManager barManager1;
        private Bar bar1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Each item's Object holds the ObjectPermissions instance it displays, and
        /// SelectedPermission reads and matches it.
        /// </summary>
        private Calculation.BaseControls.IxsafenListBox listbox;
        /// <summary>
        /// These names are what CanShowInContextMenu, Status and Execute switch on, so the
        /// registration in OnLoad and those switches must use the same constants.
        /// </summary>
        private const string sAdd = "Permission_Add";
        private const string sRemove = "Permission_Remove";

        /// <summary>
        /// Order is set to 100 whether or not init is true.
        /// </summary>
        public PermissionsCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                InitializeComponent();
                // Unlike the properties tab, the buttons are created here even for a cached card.
                ApplyButton = pgLinkProps.AddButton("Применить", "Применить изменения", null, true);
                ApplyButton.Click += new EventHandler(ApplyButton_Click);
                ApplyButton.Visible = false;
                CancelButton = pgLinkProps.AddButton("Отменить", "Отменить изменения", null, false);
                CancelButton.Click += new EventHandler(CancelButton_Click);
                CancelButton.Visible = false;
                // This handler and pgLinkProps_PropertyValueChanged, which is wired in
                // InitializeComponent, both run on every grid edit.
                pgLinkProps.PropertyValueChanged += new PropertyValueChangedEventHandler(pgProps_PropertyValueChanged);
            }

            Order = 100;
        }

        /// <summary>
        /// Registers the add and remove commands after the base load, placing both on bar1 with
        /// their images loaded by file name.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Both commands go on bar1 with this view as their source, so Status and Execute below
            // control their state and action.
            var add = manager.AddCommand(sAdd,
                "Добавить группу разрешений",
                ImageLoader.LoadImage("shield_add.png"),
                false,
                null,
                true,
                null,
                true,
                this.bar1,
                this);
            add.HotKey = Keys.N | Keys.Alt;

            var remove = manager.AddCommand(sRemove, "Удалить группу разрешений", ImageLoader.LoadImage("shield_delete.png"),
                false,
                null,
                true,
                null,
                true,
                this.bar1,
                this);
            remove.HotKey = Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Alt;
        }

        /// <summary>
        /// Supplies the barManager1 built in InitializeComponent, which owns bar1, the bar the
        /// commands are placed on.
        /// </summary>
        protected override BarManager BarManager
        {
            get
            {
                return barManager1;
            }
        }

        /// <summary>
        /// Builds the controls with no card and no objects. No Apply or Cancel button is added.
        /// </summary>
        public PermissionsCardView()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);

            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list from Objects[0].Permissions. An entry without a user gets a
        /// placeholder caption. The rebuild loses the selection, so callers reselect by user id.
        /// </summary>
        private void UpdateList()
        {
            // Clearing first keeps the list in step with Permissions, in the same order. An empty
            // collection leaves an empty list. Objects[0] must exist, and CanShowView admits
            // exactly one object.
            listbox.Items.Clear();
            foreach (ObjectPermissions perm in Objects[0].Permissions)
            {
                var lbi = new Calculation.BaseControls.IxsafenListBoxItem();
                if (perm.User != null)
                    lbi.DisplayText = perm.User.Caption;
                else
                    lbi.DisplayText = "Новое разрешение";
                // The item keeps the entry itself, which the SelectedPermission setter later
                // compares by reference.
                lbi.Object = perm;
                listbox.Items.Add(lbi);
            }
        }

        /// <summary>
        /// Every grid edit reveals the buttons, even one that leaves the value equal, unlike the
        /// properties tab, which compares old and new values.
        /// </summary>
        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            CancelButton.Visible = true;
            ApplyButton.Visible = true;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The selection is remembered by UserId, not by reference, because ShowView reloads
            // the object and replaces the permission instances. An id of 0 means no reselection.
            // With no entry selected, the id is taken as 0.
            int perm = SelectedPermission != null ? SelectedPermission.UserId : 0;
            // ShowView rebuilds the list, so the selection read just before is the only way back
            // to the same entry.
            ShowView();
            if (perm != 0)
            {
                var per = Objects[0].Permissions.FindPermissionsByUserId(perm);
                SelectedPermission = per;
            }
            CancelButton.Visible = false;
            ApplyButton.Visible = false;
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The save sits between check-out and check-in, and it runs even for a cached
                // card. If the save throws, the object is still checked in, and the finally block
                // still reloads the view and restores the selection.
                CheckOut();
                try
                {
                    ObjectBase ob = Objects[0];
                    DatabaseHelper.Connector.SaveRow(ob);
                }
                finally
                {
                    CheckIn();
                }
                // Runs only when both the save and the check-in succeed. An exception skips it and
                // goes straight to the outer finally.
                DoAfterObjectChanges(ObjectAction.CheckIn);
            }
            finally
            {
                // For example, if the entry for user id 7 is selected, ShowView loads new
                // instances, and FindPermissionsByUserId(7) finds the new entry for that user so
                // it can be selected again.
                int perm = SelectedPermission != null ? SelectedPermission.UserId : 0;
                ShowView();
                if (perm != 0)
                {
                    var per = Objects[0].Permissions.FindPermissionsByUserId(perm);
                    SelectedPermission = per;
                }
                CancelButton.Visible = false;
                ApplyButton.Visible = false;
            }
        }

        protected override bool CanShowView()
        {
            // Checks run in this order: administrator rights, then exactly one object, then the
            // base rule.
            if (!User.CurrentUser.IsAdmin)
                return false;
            if (Objects == null || Objects.Count != 1)
                return false;
            return base.CanShowView();
        }

        public override void ShowView()
        {
            base.ShowView();
            // A non-cached card replaces Objects[0] with a freshly loaded copy, so any unsaved
            // entry edits are discarded.
            if (!card.UseCachedObject)
            {
                ObjectBase ob = Objects[0];
                var e = (ObjectBase)(DatabaseHelper.Connector.LoadObject(ob.Id, ob.GetType(), true, ob.ObjectType, ob.Chapter));
                Objects[0] = e;
            }

            UpdateList();
            // UpdateList has just rebuilt the list, so the grid gets whatever selection survived.
            // Callers that reselect afterwards rebind the grid through
            // listbox_SelectedIndexChanged.
            pgLinkProps.SelectedObject = SelectedPermission;

            // Re-evaluates Status, so Remove is enabled or disabled according to the selection
            // after the rebuild.
            UpdateStatus();
        }

        /// <summary>
        /// The text returned here is the caption of the tab.
        /// </summary>
        public override string ToString()
        {
            return "Разрешения";
        }

        /// <summary>
        /// Both commands are always offered in the context menu. Whether they are enabled is
        /// decided by Status.
        /// </summary>
        public override bool CanShowInContextMenu(ICommand sender)
        {
            Control ctrl = this.ActiveControl;
            switch (sender.CommandName)
            {
                case sAdd:
                    return true;
                case sRemove:
                    return true;
            }
            return false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The getter returns null when nothing is selected. The setter matches by reference, so
        /// the value must be an instance held by the current list. A null or unmatched value leaves
        /// the selection unchanged.
        /// </summary>
        private ObjectPermissions SelectedPermission
        {
            get
            {
                ObjectPermissions link = null;
                if (listbox.SelectedItem != null)
                    link = listbox.SelectedValue as ObjectPermissions;
                return link;
            }
            set
            {
                // The == test compares references, so an entry taken from an earlier load finds no
                // match once ShowView has replaced Objects[0].
                foreach (Calculation.BaseControls.IxsafenListBoxItem item in listbox.Items)
                    if (item.Object == value)
                    {
                        listbox.SelectedItem = item;
                        break;
                    }
            }
        }

        #region ICommandSource Members

        /// <summary>
        /// Add is enabled only if the object can be modified and its permission allows editing
        /// permissions. Remove also needs a selected entry. Both stay visible. Other commands
        /// return false.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            string n = sender.CommandName;
            bool status = true;
            bool buttonDefault = true;
            ObjectBase ob;
            switch (n)
            {
                case sAdd:
                    ob = Objects[0];
                    // For example, if CanModify is true but EditPermissions is false, Add is
                    // disabled but stays visible.
                    if (this.CanModify(ob))
                        status = ob.Permission.EditPermissions;
                    else
                        status = false;
                    sender.Enabled = status;
                    sender.Visible = true;
                    return true;

                case sRemove:
                    ob = Objects[0];
                    // Remove is enabled only when all three hold: the object can be modified, its
                    // permission allows editing permissions, and an entry is selected.
                    if (!this.CanModify(ob) || !ob.Permission.EditPermissions)
                        status = false;
                    else
                        status = this.SelectedPermission != null;
                    sender.Enabled = status;
                    sender.Visible = true;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for the two handled commands and false for any other name.
        /// </summary>
        public override bool Execute(ICommand sender)
        {
            string n = sender.CommandName;
            switch (n)
            {
                case sAdd:
                    {
                        // The new entry has no user yet, so it appears with the placeholder
                        // caption and is selected for editing. For non-cached cards, it is saved
                        // straight away between check-out and check-in.
                        ObjectBase ob = Objects[0];
                        // CheckOut comes before the collection changes, and CheckIn after the list
                        // is rebuilt and the new entry selected. For a cached card nothing is
                        // saved, but check-out and check-in still run.
                        CheckOut();
                        var objectPermissions = new ObjectPermissions(ob);
                        ob.AddPermision(objectPermissions);
                        if (!this.card.UseCachedObject)
                            DatabaseHelper.Connector.SaveRow(ob);
                        UpdateList();
                        // This reference match works because objectPermissions is the same
                        // instance that UpdateList just placed in the list.
                        SelectedPermission = objectPermissions;
                        CheckIn();
                        DoAfterObjectChanges(ObjectAction.CheckIn);
                        UpdateStatus();

                        return true;
                    }

                case sRemove:
                    {
                        // Declining the confirmation still returns true, so the command counts as
                        // handled.
                        if (IxsafenMessage.ShowQuestion("Удалить разрешение") == MessageResult.Yes)
                        {
                            CheckOut();
                            ObjectBase ob = Objects[0];
                            // Status keeps Remove disabled unless an entry is selected.
                            ObjectPermissions perm = SelectedPermission;
                            ob.RemovePermision(perm);
                            if (!this.card.UseCachedObject)
                                DatabaseHelper.Connector.SaveRow(ob);
                            // After the rebuild nothing is selected, so the UpdateStatus call
                            // below disables Remove until another entry is chosen.
                            UpdateList();
                            CheckIn();
                            DoAfterObjectChanges(ObjectAction.CheckIn);
                            UpdateStatus();
                        }
                        return true;
                    }
            }
            return false;
        }

        #endregion ICommandSource Members

        #region Events

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            pgLinkProps.SelectedObject = SelectedPermission;
            UpdateStatus();
        }

        /// <summary>
        /// Rebinding the grid here is what makes a reselection after ShowView or UpdateList show
        /// the matching entry and update the enabled state of Remove.
        /// </summary>
        private void listbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            pgLinkProps.SelectedObject = SelectedPermission;
            UpdateStatus();
        }

        private void pgLinkProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            CancelButton.Visible = true;
            ApplyButton.Visible = true;
            // Changing User changes the list caption, so the list is rebuilt and the entry
            // reselected by its new user id.
            if (e.ChangedItem.PropertyDescriptor.Name == "User")
            {
                // UserId is read after the edit, so it is already the new user's id. For example,
                // if the user changes from id 3 to id 5, the list is rebuilt with the new caption
                // and FindPermissionsByUserId(5) selects the entry again.
                int perm = SelectedPermission.UserId;
                UpdateList();
                var per = Objects[0].Permissions.FindPermissionsByUserId(perm);
                SelectedPermission = per;
            }
        }

        #endregion Events

        private void listbox_MouseDown(object sender, MouseEventArgs e)
        {
            listbox.Focus();
        }

        #region Обязательные методы

        /// <summary>
        /// components owns barManager1, because barManager1 was constructed with it, so disposing
        /// components also releases the bar manager.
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
        /// Lays out the list on the left, with a property grid on the right that the splitter can
        /// collapse, under a top toolbar. The final SetChildIndex calls leave listbox in front so
        /// its Fill dock takes the space the docked controls leave. The grid's PropertyValueChanged
        /// handler is wired here, so it is wired even by the parameterless constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var render = new System.Windows.Forms.ToolStripSystemRenderer();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.pgLinkProps = new Calculation.Controls.IxsafenPropertyGrid();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.listbox = new Calculation.BaseControls.IxsafenListBox();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listbox)).BeginInit();
            this.SuspendLayout();
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.pgLinkProps;
            this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(365, 58);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 11;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
            // 
            // pgLinkProps
            // 
            this.pgLinkProps.BackColor = System.Drawing.SystemColors.Control;
            this.pgLinkProps.Dock = System.Windows.Forms.DockStyle.Right;
            this.pgLinkProps.Location = new System.Drawing.Point(373, 58);
            this.pgLinkProps.Name = "pgLinkProps";
            this.pgLinkProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgLinkProps.Renderer = render;
            this.pgLinkProps.Size = new System.Drawing.Size(271, 292);
            this.pgLinkProps.SpliterSet = true;
            this.pgLinkProps.TabIndex = 10;
            this.pgLinkProps.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgLinkProps_PropertyValueChanged);
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.Form = this;
            this.barManager1.MaxItemId = 0;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 29);
            this.barDockControlTop.Size = new System.Drawing.Size(644, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 350);
            this.barDockControlBottom.Size = new System.Drawing.Size(644, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 58);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 292);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(644, 58);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 292);
            // 
            // listbox
            // 
            this.listbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listbox.Location = new System.Drawing.Point(0, 58);
            this.listbox.Name = "listbox";
            this.listbox.Size = new System.Drawing.Size(365, 292);
            this.listbox.TabIndex = 17;
            this.listbox.SelectedIndexChanged += new System.EventHandler(this.listbox_SelectedIndexChanged);
            // 
            // PermissionsCardView
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.listbox);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.pgLinkProps);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "PermissionsCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(644, 350);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.pgLinkProps, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter1, 0);
            this.Controls.SetChildIndex(this.listbox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listbox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Обязательные методы
    }
}
