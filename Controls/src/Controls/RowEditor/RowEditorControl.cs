/*
 * Edits one content row by pairing a left-docked object link tree with a card that shows whatever
 * the tree selects. Loading a row can reload it and check it out, then wraps it in a
 * ContentObjectRow whose events, along with database notifications, restart one of three 200 ms
 * timers so that a burst of changes yields one refresh; a nestable lock counter stops these
 * restarts. A background task loads the selected row and its parent link into a hidden card and
 * gathers their form controls, from which Create, Add, Delete, Copy and Paste statuses are
 * computed; the context menu waits up to five seconds for that pass. ExecuteCommand loads a second
 * card the same way to find the control that performs a command, then rebuilds the tree and
 * reselects the resulting link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Calculation.Interfaces;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Controls.Interfaces;
using Calculation.Controls.FormsDesigner.Controls;

namespace Calculation.Controls.RowEditor
{
    /// <summary>
    /// Control class for row editor
    /// </summary>
    public class RowEditorControl : IxsafenUserControl, IDBObjectSelected
    {        
        /// <summary>
        /// Backing field for ChildRowsMode; its setter also switches the tree between showing child
        /// rows and showing links.
        /// </summary>
        private bool childRowsMode = false;
        /// <summary>
        /// Row
        /// </summary>
        private ContentObjectRow obj;
        /// <summary>
        /// Timer for timered refreshing all
        /// </summary>
        System.Windows.Forms.Timer refreshAllTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Timer for timered refreshing tree
        /// </summary>
        System.Windows.Forms.Timer refreshTreeTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Timer for timered refreshing tree data
        /// </summary>
        System.Windows.Forms.Timer updateTreeTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Time paramers
        /// </summary>
        internal DateTime ActualTime;

        /// <summary>
        /// Cached working mode flag
        /// </summary>
        private bool cachedMode = false;
        /// <summary>
        /// Object was checked out on load
        /// </summary>
        private bool needCheckIn = false;

        /// <summary>
        /// Key passed to API.ClearEvents in LoadObject before a row (not an existing
        /// ContentObjectRow) is loaded.
        /// </summary>
        private string EventName = "Редактор";

        /// <summary>
        /// When true, LoadObject refuses a row checked out by another user and checks out a free
        /// one; the value is copied to ContentObjectRow.Edit, and when false the caption gets a
        /// view-only suffix.
        /// </summary>
        internal bool Edit = true;

        /// <summary>
        /// When set, UpdateSelectionCard calls its UpdateStatus after each selection change.
        /// </summary>
        internal BaseForm form;
        /// <summary>
        /// Holder form: UpdateCaption writes the caption into it and LoadObject calls its
        /// BeforeLoad; both are skipped while it is null.
        /// </summary>
        private RowEditorForm rowEditorForm;
        /// <summary>
        /// Flag for first loaded object of control
        /// </summary>
        private bool loadedObject=true;
        /// <summary>
        /// Count of locking update
        /// </summary>
        private int lockUpdate=0;
        /// <summary>
        /// Non-null while UpdateControlStatusThread loops; setting it to null ends the loop at its
        /// next check, and the thread resets it to null itself when it exits.
        /// </summary>
        global::Calculation.Forms.Task UpdateControlStatusTask;
        /// <summary>
        /// Request flag: set by UpdateControlStatus, cleared by the worker when a pass starts, and
        /// rechecked between steps so that a newer request abandons the pass in progress.
        /// </summary>
        bool updateStatus = false;
        /// <summary>
        /// Set by the worker at the end of a completed pass and cleared by UpdateControlStatus;
        /// popupMenu_BeforePopup polls it.
        /// </summary>
        bool updatedStatus = false;
        /// <summary>
        /// Row and link last loaded into the card by UpdateSelectionCard, compared with the tree
        /// selection to avoid reloading the card for an unchanged selection.
        /// </summary>
        Row treeSelectedRow = null;
        Link treeSelectedLink = null;
        /// <summary>
        /// Card that is not among the child controls added in InitializeComponent; ExecuteCommand
        /// reuses it on every call to load the selected row and locate the form control that
        /// performs a command.
        /// </summary>
        Card statusCard = new Card();
        /// <summary>
        /// Form user controls the worker collected for the selected link's parent
        /// (parentuserControls) and for the selected row (childuserControls); Copy uses the first
        /// list, Paste status the second, and the worker disposes both when it stops.
        /// </summary>
        List<FormsDesigner.Controls.FormUserControl> parentuserControls = new List<Calculation.Controls.FormsDesigner.Controls.FormUserControl>();
        List<FormsDesigner.Controls.FormUserControl> childuserControls = new List<Calculation.Controls.FormsDesigner.Controls.FormUserControl>();
        /// <summary>
        /// IAddRemoveControls from the same two worker loads: childControls feed Status_Create and
        /// Status_Add, parentControls feed Status_Delete; null means no row or no link was selected
        /// in the last pass, or no pass has run.
        /// </summary>
        List<IAddRemoveControl> childControls = null;
        List<IAddRemoveControl> parentControls = null;

        /// <summary>
        /// Selection in this tree drives both the card and the command status.
        /// </summary>
        private ObjectLinkTree tree;
        /// <summary>
        /// Collapses and restores the tree (its ControlToHide).
        /// </summary>
        private CollapsibleSplitter collapsibleSplitter1;
        /// <summary>
        /// Visible card for the selected row; its GetViews handler adds CoefsObjectView.
        /// </summary>
        private Card card;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public RowEditorControl()
        {
            // Builds the tree, splitter and card only; ActualTime stays at its default and no
            // object is loaded, so LoadObject must be called before the control is used.
            InitializeComponent();
        }
        /// <summary>
        /// Subscribes to database notifications, registers the five commands and wires the three
        /// timers; each timer stops itself in its Tick, so it fires once per restart.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The event is reached through the type name, so it is static and keeps this control
            // reachable until Dispose removes the handler.
            Calculation.Database.Service.DBMessagesService.AfterObjectChanges += new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);

            // Create and Add are BarSubItem menus whose drop-down items are the per-chapter
            // commands that Status_Create and Status_Add add under them; these command names must
            // match the cases in Status, StatusBackGround and Execute.
            Command com = AddCommand("RowEditorControl_Create", "Создать", ImageLoader.LoadImage("new_16.png"), false, typeof(DevExpress.XtraBars.BarSubItem), true, false, null);
            com = AddCommand("RowEditorControl_Add", "Добавить", ImageLoader.LoadImage("addd16.png"), false, typeof(DevExpress.XtraBars.BarSubItem), true, false, null);
            com = AddCommand("RowEditorControl_Delete", "Удалить", ImageLoader.LoadImage("remove16.png"), false, true, false, null);
            com = AddCommand("RowEditorControl_Collapse", "Свернуть все", ImageLoader.LoadImage("Outline-Collapse.png"), false, true, false, null);
            com = AddCommand("RowEditorControl_Expand", "Развернуть все", ImageLoader.LoadImage("Outline-Expand.png"), false, true, false, null);


            // Example: three change events 100 ms apart each restart the timer, so only one Tick
            // fires, 200 ms after the last event.
            refreshAllTimer.Interval = 200;
            refreshAllTimer.Tick += new EventHandler(RefreshAllTimer_Tick);
            refreshTreeTimer.Interval = 200;
            refreshTreeTimer.Tick += new EventHandler(RefreshTreeTimer_Tick);
            updateTreeTimer.Interval = 200;
            updateTreeTimer.Tick += new EventHandler(UpdateTreeTimer_Tick);
        }

        /// <summary>
        /// Fires after UpdateTree(true) and rebuilds the tree's structure.
        /// </summary>
        private void RefreshTreeTimer_Tick(object sender, EventArgs e)
        {
            refreshTreeTimer.Stop();
            Tree.UpdateTree();
        }

        /// <summary>
        /// Fires after UpdateAll: refreshes the caption, rebuilds the tree structure, then
        /// refreshes tree data and repaints the card.
        /// </summary>
        private void RefreshAllTimer_Tick(object sender, EventArgs e)
        {
            refreshAllTimer.Stop();
            UpdateCaption();
            Tree.UpdateTree();
            RefreshAll();
        }

        /// <summary>
        /// Fires after UpdateTree(false) and refreshes only the tree's data, keeping its structure.
        /// </summary>
        private void UpdateTreeTimer_Tick(object sender, EventArgs e)
        {
            updateTreeTimer.Stop();
            Tree.RefreshData();
        }

       
        /// <summary>
        /// Ignored in cached mode; otherwise Object.ReloadObjects decides whether the notification
        /// concerned the loaded objects, and only then is a full refresh scheduled.
        /// </summary>
        private void DBMessagesService_AfterObjectChanges(object sender, AfterDBObjectActionEventArgs e)
        {
            if (CachedMode) return;
            bool refreshedObj = Object.ReloadObjects(e);
            if (refreshedObj)
            {
                UpdateAll();
            }
        }
        #region overrided
        /// <summary>
        /// Cancels the menu unless the mouse is over a tree cell, then blocks the UI thread for at
        /// most 100 × 50 ms = 5 s until the worker finishes its pass, so the statuses below use
        /// fresh control lists.
        /// </summary>
        protected override void popupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            TreeListHitInfo hi = Tree.CalcHitInfo(this.PointToClient(System.Windows.Forms.Control.MousePosition));
            if (hi.HitInfoType != HitInfoType.Cell)
            {
                e.Cancel = true;
                return;
            }
            int i = 0;
            // Ends as soon as a pass completes or after 100 tries; after a timeout the statuses
            // use whatever lists the previous pass left.
            while (!updatedStatus && i < 100)
            {
                i++;
                System.Threading.Thread.Sleep(50);
            }
            // Context statuses (Create, Add, Delete) are computed first, then Copy and Paste on
            // the main form.
            UpdateControlStatusContextCommands();
            UpdateControlStatusCommands();
            base.popupMenu_BeforePopup(sender, e);
        }
        /// <summary>
        /// Turns on double-buffered user painting before the child controls are built.
        /// </summary>
        public RowEditorControl(BaseForm form)
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();

        }
        /// <summary>
        /// The tree shows either child rows or links, never both.
        /// </summary>
        public bool ChildRowsMode
        {
            get { return childRowsMode; }
            set { childRowsMode = value; Tree.ShowChildRows = childRowsMode;Tree.ShowLinks = !childRowsMode; }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="form">Holder form</param>
        /// <param name="obj">Objects to show</param>
        /// <param name="date">Time</param>
        /// <param name="edit">Editing flag</param>
        public RowEditorControl(BaseForm form, ObjectBase obj, DateTime date, bool edit, bool childRowsMode)
            : this(form)
        {
            // ActualTime and Edit must be set before LoadObject, which passes ActualTime to the
            // new ContentObjectRow and uses Edit to decide on checkout.
            ActualTime = date;
            Edit = edit;
            ChildRowsMode = childRowsMode;
            this.LoadObject(obj);
        }

        /// <summary>
        /// First card page whose view type is ContentRowView or a subclass of it, or null when the
        /// card has no such page; Execute_Paste uses it.
        /// </summary>
        ContentRowView ContentRowView
        {
            get
            {
                foreach (Calculation.Controls.CardViews.ViewTab page in card.Pages)
                {
                    if (page.ViewType.IsSubclassOf(typeof(ContentRowView)) || page.ViewType == typeof(ContentRowView))
                    {
                        return page.View as ContentRowView;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Cached working mode flag
        /// </summary>
        public bool CachedMode
        {
            // When true, LoadObject uses the passed row without reloading it, and database
            // notifications are ignored.
            get { return cachedMode; }
            set { cachedMode = value; }
        }

      

        #endregion

        protected override void OnMouseDown(MouseEventArgs e)
        {
           
            base.OnMouseDown(e);
        }

        #region properties
        /// <summary>
        /// Shows the tree
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.Windows.Forms.DockStyle TreeDock
        {
            // The splitter is docked to the same side as the tree so it stays beside it.
            set { tree.Dock = collapsibleSplitter1.Dock = value; }
            get { return tree.Dock; }
        }
        /// <summary>
        /// Managed row
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ContentObjectRow Object
        {
            // Handlers are removed from the previous row before the new one is subscribed, so the
            // control never receives events from two rows; assigning null only detaches.
            set
            {
                if (obj != null)
                {
                    obj.ObjectStructureChanged -= Object_StructureChanged;
                    obj.ObjectChanged -= obj_ObjectChanged;
                    obj.Modified -= obj_Modified;
                }
                obj = value;
                if (obj != null)
                {
                    obj.ObjectStructureChanged += Object_StructureChanged;
                    obj.ObjectChanged += obj_ObjectChanged;
                    obj.Modified += obj_Modified;
                }
            }
            get { return obj; }
        }


        #endregion
        /// <summary>
        /// Refreshes the caption so its "*" follows the Changed flag; skipped while updates are
        /// locked.
        /// </summary>
        void obj_Modified(object sender, EventArgs e)
        {
            if (!LockedUpdate) UpdateCaption();
        }
        /// <summary>
        /// A value change needs only a debounced data refresh, not a structure rebuild.
        /// </summary>
        void obj_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            UpdateTree(false);
        }

        /// <summary>
        /// Update whole contol
        /// </summary>
        internal void RefreshAll()
        {
            // Refreshes data without rebuilding the tree structure.
            Tree.RefreshData();
            this.card.Refresh();
        }
        /// <summary>
        /// Refresh all control elements data
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
        }

        /// <summary>
        /// Load and customize row
        /// </summary>
        public void LoadObject(ObjectBase obj)
        {
            // A ContentObjectRow argument is used as is and marked as not owned, so Dispose leaves
            // it alone; any other argument must be a Row, which is reloaded by ObjectId unless
            // cached, checked out if editing, and wrapped in a new ContentObjectRow owned by this
            // control.
            if (obj is ContentObjectRow)
            { 
                Object = obj as ContentObjectRow;
                loadedObject=false;
            }
            else
            {
                // Outside cached mode a non-Row argument leaves row null and the reload call below
                // throws.
                Row row = obj as Row;
                if (!CachedMode)
                    row = row.ChapterElement.LoadObject(row.ObjectId) as Row;
                API.PrintOutput("");
                API.ClearEvents(EventName);
                // A reload that finds nothing, or a non-Row argument in cached mode, ends here
                // with an exception.
                if (row == null) throw new Exception("Не найден объект на выбранную дату");
                if (Edit)
                {
                    // A nonzero UserId marks the row as checked out. Example: UserId 7 with
                    // current user 3 throws; UserId 3 loads without a new checkout; UserId 0 with
                    // CanCheckOut true is checked out.
                    if (row.UserId != 0 && row.UserId != User.CurrentUser.Id)
                        throw new Exception("Актуальная версия объекта взята на изменение другим пользователем");
                    if (row.UserId == 0 && row.CanCheckOut())
                    {
                        // CheckOut returns a Row that replaces the local instance, and needCheckIn
                        // records that this load performed the checkout.
                        row = (Row)DatabaseHelper.Connector.CheckOut(row);
                        needCheckIn = true;
                    }
                }

                // The argument's chapter is copied onto the reloaded or checked-out instance.
                row.Chapter = obj.Chapter;
                Object = new ContentObjectRow(row, ActualTime);
                Object.AllowEditing = true;
                Object.Edit = Edit;
                if (RowEditorForm != null)
                {
                    // BeforeLoad receives the wrapper after its editing flags are set but before
                    // Load fills it.
                    RowEditorForm.BeforeLoad(Object);
                }
                Object.Load();
            }
            // Changed is cleared after Customize so the freshly loaded row is not shown as
            // modified (no "*" in the caption).
            Customize();
            Object.Changed = false;
            UpdateCaption();
          
        }
        /// <summary>
        /// Update tree structure or values with delay
        /// </summary>
        public void UpdateTree(bool updateStructure)
        {
            // Stop then Start resets the 200 ms countdown of a running timer. Structure and data
            // use separate timers, so a data change does not cancel a pending rebuild. Nothing is
            // scheduled while locked, and changes made under the lock are not replayed later;
            // ExecuteCommand refreshes the tree itself.
            if (!LockedUpdate)
            {
                if (updateStructure)
                {
                    if (refreshTreeTimer.Enabled) refreshTreeTimer.Stop();
                    refreshTreeTimer.Start();
                }
                else
                {
                    if (updateTreeTimer.Enabled) updateTreeTimer.Stop();
                    updateTreeTimer.Start();
                }
            }
        }
        /// <summary>
        /// Update tree and rows with delay
        /// </summary>
        public void UpdateAll()
        {
            // Same debounce as UpdateTree, on the timer that refreshes caption, tree and card
            // together.
            if (!LockedUpdate)
            {
                if (refreshAllTimer.Enabled) refreshAllTimer.Stop();
                refreshAllTimer.Start();
            }
        }

        /// <summary>
        /// Update caption text
        /// </summary>
        public void UpdateCaption()
        {
            // May be called off the UI thread; Invoke marshals the call to the UI thread and waits
            // for it.
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(UpdateCaption));

            }
            else
            {
                if (RowEditorForm != null)
                {
                    // Example: caption plus four spaces plus ActualTime as a short date, then "*"
                    // when changed, then the view-only suffix when Edit is false.
                    RowEditorForm.Text = Object.BaseRow.Caption + "    " + ActualTime.Date.ToString("d");
                    if (Object.Changed) RowEditorForm.Text += "*";
                    if (!Edit) RowEditorForm.Text += "(Просмотр)";
                    RowEditorForm.TabText = null;
                }
            }

        }
        /// <summary>
        /// Update locking flag
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool LockedUpdate { get { return lockUpdate > 0; } }
        /// <summary>
        /// Lock control update
        /// </summary>
        public void LockUpdate()
        {
            // Calls nest: each LockUpdate needs a matching UnLockUpdate. Example: two locks and
            // one unlock leave updates locked; an extra unlock at zero is ignored.
            lockUpdate++;
        }
        /// <summary>
        /// Unlock control update
        /// </summary>
        public void UnLockUpdate()
        {
            if (lockUpdate > 0) lockUpdate--;
        }

       

     

        #region events
        /// <summary>
        /// A structure change needs a tree rebuild, and the caption is refreshed too, unless
        /// updates are locked.
        /// </summary>
        void Object_StructureChanged(object sender, StructureChangedEventArgs e)
        {
            if (!LockedUpdate)
            {
                UpdateTree(true);
                UpdateCaption();
            }
        }
        /// <summary>
        /// Binds the tree to the base row and its wrapper; LoadObject calls this after each load.
        /// </summary>
        internal void Customize()
        {

            Tree.Row = Object.BaseRow;
            Tree.Object = Object;

        }

        public void DoAfterObjectChanges(ObjectAction action)
        {

        }



      

        #endregion

        /// <summary>
        /// Remove childs by rows
        /// </summary>
        /// <param name="rows">Removed rows</param>
        public void RemoveChilds(DBObject[] rows)
        {
            // Each element is cast to Row, so any other DBObject type throws. Only rows currently
            // in ChildRows are removed and recorded as deleted; a duplicate is skipped because the
            // first pass already removed it.
            foreach (Row r in rows)
            {
                Row r1 = r;
                if (Object.ChildRows.Contains(r1))
                {
                    Object.RemoveChildRow(r1);
                    Object.AddDeleted(r1);

                }
            }
        }

        #region IDBObjectSelected Members

        IDBObjectList IDBObjectSelected.Selection
        {
            // Reports the whole loaded object, not the tree selection.
            get { return new DBObjectList(Object); }
        }

        #endregion

        private void card_Changed(object sender, EventArgs e)
        {
            // Edits in the card refresh tree data unless updates are locked.
            if (!LockedUpdate)
            {
                UpdateTree(false);
            }
        }

        private void tree_SelectionChanged(object sender, EventArgs e)
        {
             UpdateSelectionCard();
        }
      

        /// <summary>
        /// Reloads the card only when the selected row or link differs from the last one loaded, or
        /// when needUpdate forces it, as after check-in or check-out. The card is loaded in the
        /// same order used throughout this file: link entry, ContentObjectRow, then CurrentObj.
        /// With nothing selected the card keeps its previous object, but the form status is still
        /// updated.
        /// </summary>
        private void UpdateSelectionCard(bool needUpdate = false)
        {

            if (tree.SelectedRow != null && ( treeSelectedRow != tree.SelectedRow || treeSelectedLink != tree.SelectedLink || needUpdate))
            {
                treeSelectedRow = tree.SelectedRow;
                treeSelectedLink = tree.SelectedLink;
                card.CurrentObjectsDict["Link"] = tree.SelectedLink;
                card.ContentObjectRow = Object;
                card.CurrentObj = tree.SelectedRow;
            }
            if (form != null)
                form.UpdateStatus();
        }

        /// <summary>
        /// Holder form
        /// </summary>
        internal RowEditorForm RowEditorForm 
        { 
            get { return rowEditorForm; } 
            set { 

                rowEditorForm = value;
            }
        }


        /// <summary>
        /// Получение IAddRemoveControl на форме
        /// </summary>
        /// <param name="card">Объект, для которого создается карточка</param>
        /// <param name="userControls">Возвращает управляющие элементы формы</param>
        private List<IAddRemoveControl> GetControls(Card card,  ref List<FormsDesigner.Controls.FormUserControl>userControls)
        {
            // A new list is filled and handed over at the end: the UI thread may be enumerating
            // the old one (Status_Copy, Execute_Copy, Status_Paste) while this runs on the worker.
            List<FormsDesigner.Controls.FormUserControl> newUserControls = new List<FormsDesigner.Controls.FormUserControl>();
            // Shows each form view page so its FormControl exists, initializes it, records it and
            // collects the IAddRemoveControls inside it.
            List<IAddRemoveControl> controls = new List<IAddRemoveControl>();
            foreach (Calculation.Controls.CardViews.ViewTab page in card.Pages)
            {
                if (page.ViewType.IsSubclassOf(typeof(Calculation.Controls.CardViews.FormCardView)) || page.ViewType == typeof(Calculation.Controls.CardViews.FormCardView))
                {
                    card.ShowView(page.ViewType);

                    Calculation.Controls.FormsDesigner.Controls.FormUserControl uc = (page.View as Calculation.Controls.CardViews.FormCardView).FormControl;
                    if (uc != null)
                    {
                        uc.InitInternal();

                        newUserControls.Add(uc);

                        controls.AddRange(GetControls(uc));
                        if (uc.Row == card.CurrentObj)
                        {
                            controls.AddRange(GetControls(uc));
                        }
                    }
                }
            }
            userControls = newUserControls;
            return controls;
        }
        /// <summary>
        /// Depth-first walk of child controls. A BaseFormControl that is hidden or has a nonzero
        /// Index is neither collected nor searched. A visible Index-0 BaseFormControl that
        /// implements IAddRemoveControl is collected and searched. Other IAddRemoveControls are
        /// searched but not collected. Example: a visible BaseFormControl with Index 1 contributes
        /// nothing from itself or its children.
        /// </summary>
        private List<IAddRemoveControl> GetControls(System.Windows.Forms.Control control)
        {
            List<IAddRemoveControl> controls = new List<IAddRemoveControl>();
            foreach (System.Windows.Forms.Control c in control.Controls)
            {
                if (c is IAddRemoveControl)
                {
                    if (c is FormsDesigner.Controls.BaseFormControl)
                    {
                        if (!(c is IShowElement element) || !element.Hidded)
                        {
                            if ((c as FormsDesigner.Controls.BaseFormControl).Index == 0)
                                controls.Add(c as IAddRemoveControl);
                        }
                        else
                            continue;
                    }
                }
                if (c is FormsDesigner.Controls.BaseFormControl)
                {
                    if (c is FormsDesigner.Controls.IShowElement && (c as FormsDesigner.Controls.IShowElement).Hidded)
                    {
                        continue;
                    }
                    if ((c as FormsDesigner.Controls.BaseFormControl).Index != 0) continue;
                }
                controls.AddRange(GetControls(c));
            }
            return controls;
        }
        /// <summary>
        /// Searches only forms bound to the card's current object and returns the first control
        /// found, or null; unlike the other two card walks, it does not call InitInternal.
        /// </summary>
        private IAddRemoveControl FindControl(Card card, BaseChapter chapter, string commandName)
        {
            foreach (Calculation.Controls.CardViews.ViewTab page in card.Pages)
            {
                if (page.ViewType.IsSubclassOf(typeof(Calculation.Controls.CardViews.FormCardView)) || page.ViewType == typeof(Calculation.Controls.CardViews.FormCardView))
                {
                    card.ShowView(page.ViewType);

                    Calculation.Controls.FormsDesigner.Controls.FormUserControl uc = (page.View as Calculation.Controls.CardViews.FormCardView).FormControl;
                    if (uc != null)
                    {
                        if (uc.Row == card.CurrentObj)
                        {
                            IAddRemoveControl control = null;
                            FindControl(uc, chapter, commandName, ref control);
                            if (control != null)
                                return control;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first search for a control whose command list contains commandName. Once res is
        /// set, recursive calls return at once, but siblings in the current loop are still tested,
        /// so a later matching sibling replaces the match. A BaseFormControl with a nonzero Index
        /// is tested itself but not searched into.
        /// </summary>
        private void FindControlCommand(System.Windows.Forms.Control control,  string commandName, ref IAddRemoveControl res)
        {
            if (res != null) return;
            foreach (System.Windows.Forms.Control c in control.Controls)
            {
                if (c is IAddRemoveControl)
                {
                    IAddRemoveControl addRemoveControl = c as IAddRemoveControl;
                    ControlCommandList cli = addRemoveControl.GetCommands();
                    if (cli.FindCommand(commandName) != null)
                        res = addRemoveControl;
                }
                if (c is FormsDesigner.Controls.BaseFormControl)
                {
                    if ((c as FormsDesigner.Controls.BaseFormControl).Index != 0) continue;
                }
                FindControlCommand(c, commandName, ref res);
            }
        }
        /// <summary>
        /// Returns the matching command from the found control's own list, or null when no form
        /// bound to the current object has it or the item is not a ControlCommand.
        /// </summary>
        private ControlCommand FindControlCommand(Card card, string commandName)
        {
            foreach (Calculation.Controls.CardViews.ViewTab page in card.Pages)
            {
                if (page.ViewType.IsSubclassOf(typeof(Calculation.Controls.CardViews.FormCardView)) || page.ViewType == typeof(Calculation.Controls.CardViews.FormCardView))
                {
                    card.ShowView(page.ViewType);

                    Calculation.Controls.FormsDesigner.Controls.FormUserControl uc = (page.View as Calculation.Controls.CardViews.FormCardView).FormControl;
                    if (uc != null)
                    {
                        uc.InitInternal();
                        if (uc.Row == card.CurrentObj)
                        {
                            IAddRemoveControl control = null;
                            FindControlCommand(uc, commandName, ref control);
                            if (control != null)
                                return control.GetCommands().FindCommand(commandName) as ControlCommand;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The command-name prefix chooses the list to query: CreateType uses CanCreateRow, AddType
        /// uses CanAddRow, Delete uses CanRemoveRow; a control matches when its list contains the
        /// chapter. Descent and sibling replacement follow the same rules as FindControlCommand.
        /// </summary>
        private void FindControl(System.Windows.Forms.Control control,BaseChapter chapter, string commandName, ref IAddRemoveControl res)
        {
            if (res != null) return;
            foreach (System.Windows.Forms.Control c in control.Controls)
            {
                if (c is IAddRemoveControl)
                {
                    IAddRemoveControl addRemoveControl = c as IAddRemoveControl;
                    BaseChapterList chapters = null;
                    if (commandName.StartsWith("RowEditorControl_CreateType")) chapters = addRemoveControl.CanCreateRow();
                    if (commandName.StartsWith("RowEditorControl_AddType")) chapters = addRemoveControl.CanAddRow();
                    if (commandName.StartsWith("RowEditorControl_Delete")) chapters = addRemoveControl.CanRemoveRow();
                    if (chapters != null)
                    {
                        foreach (BaseChapter c1 in chapters)
                        {
                            if (c1 == chapter)
                            {
                                res = addRemoveControl;
                            }
                        }
                    }
                   
                }
                if (c is FormsDesigner.Controls.BaseFormControl)
                {
                    if ((c as FormsDesigner.Controls.BaseFormControl).Index != 0) continue;
                }
                FindControl(c, chapter, commandName,ref res);
            }
        }

        /// <summary>
        /// Existing CreateType submenu items are first gathered into ind. Distinct chapters and
        /// Create-type commands are then collected from childControls, and each is re-added as a
        /// submenu item and taken out of ind. Items left in ind are hidden. Example: if the
        /// previous selection offered chapters A and B and the current one only A, B's item stays
        /// in ind and is hidden.
        /// </summary>
        private void Status_Create(Command sender)
        {                      
            CommandList commands = new CommandList();
            CommandList ind = new CommandList();
            for (int i = 0; i < Commands.Count; i++)
            {
                Command c = Commands[i];
                if (c.CommandName.StartsWith("RowEditorControl_CreateType"))
                {
                    ind.AddCommand(c);
                }
            }
            BaseChapterList chapters = null;
            if (SelectedRow != null && SelectedRow.CanManualEdit())
            {

                // childControls is null before the first worker pass or when no row was selected,
                // and then the menu is hidden.
                if (childControls != null)
                {
                    
                   
                        chapters = new BaseChapterList();
                        foreach (IAddRemoveControl control in childControls)
                        {
                            BaseChapterList tmp = control.CanCreateRow();
                            if (tmp != null)
                            {
                            foreach (BaseChapter c in tmp)
                            {
                                if (!chapters.Contains(c)) 
                                    chapters.Add(c); 
                            }
                            }
                            ControlCommandList comms = control.GetCommands();
                            foreach (ControlCommand c in comms.ToArray())
                            {
                                if (c.CommandType == CommandType.Create)
                                {
                                    commands.AddCommand(c);
                                }
                            }
                        }                    
                }
            }
            // Visible only when at least one chapter can be created.
            bool vis = chapters != null && chapters.Count > 0;
            sender.Visible = vis;
            sender.Enabled = sender.Visible;
            if (vis)
            {
                foreach (ControlCommand c in commands.ToArray())
                {
                    // Tagged with the ControlCommand, so ExecuteCommand can tell these items from
                    // the chapter items tagged with a BaseChapter.
                    Command t = this.AddCommand("RowEditorControl_CreateType" + c.CommandName, c.Caption, c.Image, false, true, false, sender.GetContextMenuButton());
                    t.Tag = c;
                    t.Visible = true;
                    t.Enabled = true;
                    ind.Remove(t);

                }
                foreach (BaseChapter chapter in chapters)
                {

                    Command t = AddCommand("RowEditorControl_CreateType" + chapter.Type, chapter.Caption, chapter.Image as Image, false, true, false, sender.GetContextMenuButton());
                    t.Tag = chapter;
                    t.Visible = true;
                    t.Enabled = true;
                    ind.Remove(t);

                }
            }
            foreach (Command c in ind.ToArray())
            {
                c.Visible = false;
            }
        }
        /// <summary>
        /// Mirrors Status_Create with CanAddRow and Add-type commands; the menu is visible when
        /// there is at least one chapter or at least one command.
        /// </summary>
        private void Status_Add(Command sender)
        {
            CommandList commands = new CommandList();
            CommandList ind = new CommandList();
            for (int i = 0; i < Commands.Count; i++)
            {
                Command c = Commands[i];
                if (c.CommandName.StartsWith("RowEditorControl_AddType"))
                {
                    ind.AddCommand(c);
                }
            }
            BaseChapterList chapters = null;
            if (SelectedRow != null && SelectedRow.CanManualEdit())
            {

                if (childControls != null)
                {
                   
                        chapters = new BaseChapterList();
                        foreach (IAddRemoveControl control in childControls)
                        {
                            BaseChapterList tmp = control.CanAddRow();
                            if (tmp != null)
                                foreach (BaseChapter c in tmp)
                                {
                                    if (!chapters.Contains(c)) chapters.Add(c);
                                }
                            ControlCommandList comms = control.GetCommands();
                            foreach (ControlCommand c in comms.ToArray())
                            {
                                if (c.CommandType == CommandType.Add)
                                {
                                    commands.AddCommand(c);
                                }
                            }
                        }                    
                }
            }
            bool vis = (chapters != null && chapters.Count > 0 || commands.Count>0);
            sender.Visible = vis;
            sender.Enabled = sender.Visible;
            if (vis)
            {
                foreach (ControlCommand c in commands.ToArray())
                {
                    Command t = this.AddCommand("RowEditorControl_AddType" + c.CommandName, c.Caption, c.Image, false, true, false, sender.GetContextMenuButton());
                    ind.Remove(t);
                    t.Tag = c;
                    t.Visible = true;
                    t.Enabled = true;
                }
                foreach (BaseChapter chapter in chapters)
                {

                    Command t = AddCommand("RowEditorControl_AddType" + chapter.Type, chapter.Caption, chapter.Image as Image, false, true, false, sender.GetContextMenuButton());
                    ind.Remove(t);
                    t.Tag = chapter;
                    t.Visible = true;
                    t.Enabled = true;
                }
            }
            foreach (Command c in ind.ToArray())
            {
                c.Visible = false;
            }
        }
        /// <summary>
        /// Needs an editable selected row with an editable parent; visible when any parent form
        /// control lists the selected row's chapter among the chapters it can remove.
        /// </summary>
        private void Status_Delete(Command sender)
        {
            bool vis = false;
            if (SelectedRow != null && SelectedRow.CanManualEdit() && tree.SelectedParentRow != null && tree.SelectedParentRow.CanManualEdit()) 
            {

                if (parentControls != null && tree.SelectedRow != null)
                {
                    BaseChapter chapter = tree.SelectedRow.ChapterElement;
                    foreach (IAddRemoveControl control in parentControls)
                    {
                        BaseChapterList chapters = control.CanRemoveRow();
                        if (chapters != null)
                        {
                            foreach (BaseChapter c1 in chapters)
                            {
                                if (c1 == chapter)
                                {
                                    vis = true;
                                }
                            }
                        }
                    }
                }
            }
            sender.Visible = vis;
            sender.Enabled = sender.Visible;
        }

        /// <summary>
        /// Loads statusCard with the selection, lets the matching form control create, add or
        /// delete, then selects the resulting link. The default target is the selected link, or the
        /// selected row when there is no link. The lock keeps the many change events raised
        /// meanwhile from scheduling refreshes.
        /// </summary>
        private void ExecuteCommand(Command sender)
        {           
            Card tcard = statusCard;
            tcard.UseCachedObject = true;
            // card_GetViews1 makes the card offer only ContentRowView; the handler is removed in
            // finally so handlers do not stack across calls.
            tcard.GetViews += new GetViews_EventHandler(card_GetViews1);

            // Requires a selected row; the status methods hide these commands when there is none.
            // Delete uses this chapter, while Create and Add replace it with the item's tag.
            BaseChapter chapter = tree.SelectedRow.ChapterElement;


            DBObject link = tree.SelectedLink;
            if (link == null)
            {
                link = tree.SelectedRow;
            }

            try
            {
                
                LockUpdate();
                if (sender.CommandName.StartsWith("RowEditorControl_CreateType") || sender.CommandName.StartsWith("RowEditorControl_AddType"))
                {
                    // The tag is either a BaseChapter or a ControlCommand; for a ControlCommand
                    // the as-cast gives null and the else branch runs.
                    chapter = sender.Tag as BaseChapter;
                    
                    tcard.CurrentObjectsDict["Link"] = tree.SelectedLink;
                    tcard.CurrentObjectsDict["FormCardViewVisible"]  = true;

                    tcard.ContentObjectRow = Object;
                    tcard.CurrentObj = tree.SelectedRow;

                    if (chapter != null)
                    {
                        IAddRemoveControl control = FindControl(tcard, chapter, sender.CommandName);
                        if (control != null)
                        {
                            if (sender.CommandName.StartsWith("RowEditorControl_CreateType"))
                            {
                                // The first created link becomes the selection after the tree
                                // rebuild.
                                List<BaseLink> rows = control.CreateRow(chapter);
                                if (rows != null && rows.Count > 0)
                                    link = rows[0];
                            }
                            if (sender.CommandName.StartsWith("RowEditorControl_AddType"))
                            {
                                List<BaseLink> rows = control.AddRow(chapter);
                                if (rows != null && rows.Count > 0) 
                                    link = rows[0];
                            }
                        }
                    }
                    else
                    {
                        // The tagged command came from the worker's card, so a command of the same
                        // name is looked up again on tcard and executed through its manager; a
                        // Link result becomes the selection.
                        ControlCommand targetControlCommand = sender.Tag as ControlCommand;
                        ControlCommand command = FindControlCommand(tcard, targetControlCommand.CommandName);
                        if(command!=null  && command.Manager != null)
                        {
                            command.Manager.Execute(command);
                            if(command.Result is Link)
                            {
                                link = command.Result as Link;
                            }
                        }
                    }
                }
                // Deletion needs a selected link. The card is loaded with the parent link and the
                // link's Row so that the owning form control removes it; afterwards the parent
                // link is selected, or the link's Row when the link has no parent.
                if (sender.CommandName.StartsWith("RowEditorControl_Delete"))
                {
                    if (tree.SelectedLink != null)
                    {
                        Calculation.Database.Link parentLink = tree.GetParentLink(tree.SelectedLink);
                        if (parentLink == null)
                        {
                            link = tree.SelectedLink.Row;
                        }
                        else
                        {
                            link = parentLink;
                        }
                        tcard.CurrentObjectsDict["Link"] = parentLink;
                        tcard.CurrentObjectsDict["FormCardViewVisible"] = true;
                        tcard.ContentObjectRow = Object;
                        tcard.CurrentObj = tree.SelectedLink.Row;
                        IAddRemoveControl control = FindControl(tcard, chapter, sender.CommandName);
                        if (control != null)
                        {
                            control.DeleteRows(null, new LinkList { tree.SelectedLink });
                        }
                    }
                }
            }
            finally
            {
                // Runs on success and on failure: unlocks first, then rebuilds the tree directly
                // instead of through a timer, reselects the target and refreshes the caption.
                UnLockUpdate();
                tree.UpdateTree(false, false);
                tree.SetSelection(new object[] { link });
                tree.Refresh();
                this.UpdateCaption();
                tcard.GetViews -= card_GetViews1;
            }
        }


        /// <summary>
        /// Requests a status pass. The task starts only when none is running; later requests just
        /// set the flag, which the running loop picks up. The Status override calls this for the
        /// StartUpdateStatus command.
        /// </summary>
        public void UpdateControlStatus()
        {
            updatedStatus = false;
            updateStatus = true;
            if (UpdateControlStatusTask == null)
            {
                UpdateControlStatusTask = global::Calculation.Forms.Task.StartHidedTask(UpdateControlStatusThread, UpdateControlStatusThreadCompleted, null);
                UpdateControlStatusTask.ProgressChanged += UpdateControlStatusTask_ProgressChanged;
            }
        }

        /// <summary>
        /// The worker reports progress after every pass, so Copy and Paste statuses are recomputed
        /// each time.
        /// </summary>
        private void UpdateControlStatusTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdateControlStatusCommands();
        }
        /// <summary>
        /// Поток обновления состояния команд редактора
        /// </summary>
        private object UpdateControlStatusThread(object arg)
        {
            // Loops until UpdateControlStatusTask becomes null, reusing one card for all passes.
            // Each pass loads the selected row to build childControls, then the parent link to
            // build parentControls, checking between steps whether a newer request has arrived.
            // Exceptions in a pass are swallowed so the loop keeps running.
            try
            {
                Card card = new Card();             
                while (UpdateControlStatusTask != null)
                {
                    try
                    {
                        if (updateStatus)
                        {
                            try
                            {                                
                                // Removing before adding leaves exactly one handler on the reused
                                // card.
                                card.GetViews -= card_GetViews1;

                                updateStatus = false;

                                card.UseCachedObject = true;                                
                                card.GetViews += card_GetViews1;
                                if (Tree.SelectedRow != null)
                                {
                                    // continue restarts the loop; the finally below still reports
                                    // progress, but updatedStatus stays false, so a waiting popup
                                    // keeps waiting for the newer pass.
                                    if (updateStatus) continue;
                                    // The two FormCardView flags are set along with the link
                                    // before CurrentObj, in the same load order as
                                    // UpdateSelectionCard.
                                    card.CurrentObjectsDict["Link"] = Tree.SelectedLink;
                                    card.CurrentObjectsDict["FormCardViewNotShowControl"] = true;
                                    card.CurrentObjectsDict["FormCardViewGetCachedControl"] = true;
                                    card.ContentObjectRow = Object;
                                    card.CurrentObj = Tree.SelectedRow;
                                    if (updateStatus) continue;
                                    childControls = GetControls(card, ref childuserControls);
                                    if (updateStatus) continue;

                                    if (Tree.SelectedLink != null)
                                    {
                                        // Second load, with the parent link and the selected
                                        // link's Row, gives the controls that Status_Delete and
                                        // Copy consult.
                                        Link parentLink = Tree.GetParentLink(Tree.SelectedLink);
                                        card.CurrentObjectsDict["Link"] = parentLink;
                                        card.CurrentObjectsDict["FormCardViewNotShowControl"] = true;
                                        card.CurrentObjectsDict["FormCardViewGetCachedControl"] = true;
                                        card.ContentObjectRow = Object;
                                        card.CurrentObj = Tree.SelectedLink.Row;
                                        if (updateStatus) continue;
                                        parentControls = GetControls(card, ref parentuserControls);
                                        if (updateStatus) continue;
                                    }
                                    else parentControls = null;
                                }
                                else childControls = null;
                            }
                            finally
                            {
                                // Reported after every pass, including abandoned or failed ones.
                                UpdateControlStatusTask.ReportProgress(0, "");
                            }
                            updatedStatus = true;
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }
                    }
                    catch
                    {
                    }
                }
                // Reached only after the loop ends: disposes the reused card and every control
                // collected from it.
                card.GetViews -= card_GetViews1;
                card.Dispose();
                if(childuserControls != null)
                {
                    foreach (FormsDesigner.Controls.FormUserControl c in childuserControls)
                    {
                        c.Dispose();
                    }
                    childuserControls.Clear();
                }
                if(parentuserControls != null)
                {
                    foreach (FormsDesigner.Controls.FormUserControl c in parentuserControls)
                    {
                        c.Dispose();
                    }
                    parentuserControls.Clear();
                }
                if (childControls != null)
                {
                    foreach (IAddRemoveControl c in childControls)
                    {
                        if (c is IDisposable) (c as IDisposable).Dispose();
                    }
                    childControls.Clear();
                }
                if (parentControls != null)
                {
                    foreach (IAddRemoveControl c in parentControls)
                    {
                        if (c is IDisposable) (c as IDisposable).Dispose();
                    }
                    parentControls.Clear();
                }
            }
            finally
            {
                // Forced collections after the disposals; the field is cleared last, so a later
                // UpdateControlStatus starts a new task.
                GC.Collect();
                GC.GetTotalMemory(true);
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForFullGCComplete();
                UpdateControlStatusTask = null;
            }
            return null;
        }

        /// <summary>
        /// The thread has already cleared the field, so this runs only when UpdateControlStatus
        /// started a new task in the meantime.
        /// </summary>
        private void UpdateControlStatusThreadCompleted(object arg)
        {
            if (UpdateControlStatusTask != null) 
                UpdateControlStatusCommands();
        }

        /// <summary>
        /// Exceptions are swallowed so the context menu still opens.
        /// </summary>
        private void UpdateControlStatusContextCommands()
        {
            try
            {
                StatusBackGround(FindCommand("RowEditorControl_Create"));
                StatusBackGround(FindCommand("RowEditorControl_Add"));
                StatusBackGround(FindCommand("RowEditorControl_Delete"));

            }
            catch
            {

            }
        }

        /// <summary>
        /// Copy and Paste are main-form commands, reached through its command helper.
        /// </summary>
        private void UpdateControlStatusCommands()
        {
            try
            {
                StatusBackGround(ServiceManager.Instance.MainForm.commandHelper.FindCommand("Copy"));
                StatusBackGround(ServiceManager.Instance.MainForm.commandHelper.FindCommand("Paste"));

            }
            catch
            {

            }
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();
        }

        /// <summary>
        /// Computes the full status for Create, Add, Delete, Copy and Paste; any other command goes
        /// to the base Status, not the override below. Returns false for a null command.
        /// </summary>
        public bool StatusBackGround(Command sender)
        {
            if (sender == null)
                return false;
            switch (sender.CommandName)
            {
                case "RowEditorControl_Create":
                    Status_Create(sender);
                    return true;
                case "RowEditorControl_Add":
                    Status_Add(sender);
                    return true;
                case "RowEditorControl_Delete": Status_Delete(sender); return true;

                case "Copy": Status_Copy(sender); return true;
                case "Paste": Status_Paste(sender); return true;
            }
            return base.Status(sender);
        }

        /// <summary>
        /// Custom action, document and report commands appear in the context menu only while the
        /// tree has focus.
        /// </summary>
        public override bool CanShowInContextMenu(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "App_CustomAction": return this.ActiveControl == Tree;
                case "App_CreateDocument": return this.ActiveControl == Tree;
                case "App_CreateReport": return this.ActiveControl == Tree;
                default: return base.CanShowInContextMenu(sender);
            }
        }

        /// <summary>
        /// Create, Add and Delete return true here without changing their state, because
        /// StatusBackGround computes that from the worker's lists. Collapse is visible only on an
        /// expanded focused node. StartUpdateStatus only starts the worker and returns false.
        /// </summary>
        public override bool Status(Command sender)
        {
            switch (sender.CommandName)
            {
                case "Copy":
                    Status_Copy(sender);
                    return true;
                case "Paste":
                    Status_Paste(sender);
                    return true;
                case "RowEditorControl_Create":
                case "RowEditorControl_Add":
                case "RowEditorControl_Delete":
                    return true;
                case "RowEditorControl_Collapse":
                    sender.Visible = Tree.FocusedNode != null && Tree.FocusedNode.Expanded;
                    return true;
                case "RowEditorControl_Expand":
                    sender.Visible = Tree.FocusedNode != null;
                    return true;
                case "StartUpdateStatus":
                    UpdateControlStatus();
                    return false;
                case "App_CheckIn":
                    sender.Visible = ServiceManager.Instance.ActiveDocumentWindow is RowEditorForm;
                    // Selected is the tree selection; check-in needs the current user's own
                    // checkout of a top-level row (ParentObjId 0), and check-out needs a free,
                    // editable, top-level row.
                    sender.Enabled = Selected != null && Selected.UserId == DatabaseHelper.Connector.CurrentUser.Id && Selected.ParentObjId == 0;
                    return true;
                case "App_CheckOut":
                    sender.Visible = ServiceManager.Instance.ActiveDocumentWindow is RowEditorForm;
                    sender.Enabled = Selected != null && Selected.CanCheckOut() && Selected.ParentObjId == 0 && Selected.Permission.Edit;
                    return true;
                case "App_UndoCheckOut":
                    sender.Visible = ServiceManager.Instance.ActiveDocumentWindow is RowEditorForm;
                    sender.Enabled = false;
                    return true;
                default:
                    return base.Status(sender);

            }
        }

        /// <summary>
        /// Visible only in a row editor window and enabled when any parent form control can copy
        /// the selected link.
        /// </summary>
        private void Status_Copy(Command sender)
        {
            sender.Visible = ServiceManager.Instance.ActiveDocumentWindow is RowEditorForm;
            bool res = false;
            if (parentuserControls != null && tree.SelectedLink != null)
            {
                foreach (Calculation.Controls.FormsDesigner.Controls.FormUserControl c in parentuserControls)
                {
                    if (c.CanCopy(tree.SelectedLink))
                    {
                        res = true;
                    }
                }
            }

            sender.Enabled = res;

        }

        /// <summary>
        /// Every parent form control that can copy the selected link copies it.
        /// </summary>
        private void Execute_Copy()
        {
            foreach (Calculation.Controls.FormsDesigner.Controls.FormUserControl c in parentuserControls)
            {
                if (c.CanCopy(tree.SelectedLink))
                {
                    c.Copy(tree.SelectedLink);
                }
            }
        }

        /// <summary>
        /// Pastes through the form control of the visible card's ContentRowView, not through the
        /// worker's childuserControls.
        /// </summary>
        private void Execute_Paste()
        {
            if (this.ContentRowView.FormControl.CanPaste(tree.SelectedLink,null))
            {
                this.ContentRowView.FormControl.Paste(tree.SelectedLink, null);
            }
        }
        /// <summary>
        /// Enabled when any child form control collected by the worker can paste at the selected
        /// link.
        /// </summary>
        private void Status_Paste(Command sender)
        {
            sender.Visible = ServiceManager.Instance.ActiveDocumentWindow is RowEditorForm;
            bool res = false;
            if (childuserControls != null && tree.SelectedLink != null)
            {
                foreach (Calculation.Controls.FormsDesigner.Controls.FormUserControl c in childuserControls)
                {
                    if (c.CanPaste(tree.SelectedLink,null))
                    {
                        res = true;
                    }
                }
            }
            sender.Enabled = res;


        }
        /// <summary>
        /// Create, Add and Delete items are matched by name prefix, because their names carry a
        /// chapter type or command name; everything else is matched exactly.
        /// </summary>
        public override bool Execute(Command sender)
        {
            if (sender.CommandName.StartsWith("RowEditorControl_CreateType"))
            {
                ExecuteCommand(sender);
                return true;
            }
            else if (sender.CommandName.StartsWith("RowEditorControl_AddType"))
            {
                ExecuteCommand(sender);
                return true;
            }
            else if (sender.CommandName.StartsWith("RowEditorControl_Delete"))
            {
                ExecuteCommand(sender);
                return true;
            }
            else
            {
                switch (sender.CommandName)
                {
                    case "RowEditorControl_Collapse":
                        RowEditorControl_Collapse_Command(Tree.FocusedNode);
                        return true;
                    case "RowEditorControl_Expand":
                        // Status shows Expand only with a focused node.
                        Tree.FocusedNode.ExpandAll();
                        return true;

                    case "Copy":
                        Execute_Copy();
                        return true;
                    case "Paste":
                        Execute_Paste();
                        return true;
                    case "App_CheckIn":
                        // Saves before checking in, then forces a card reload because the row's
                        // checkout state changed.
                        Selected.SaveAll();
                        Selected.CheckIn(true);
                        UpdateSelectionCard(true);
                        return true;
                    case "App_CheckOut":
                        Selected.CheckOut();
                        UpdateSelectionCard(true);
                        return true;

                    default: return false;
                }
            }
        }

        /// <summary>
        /// Collapses the node, then each descendant depth-first.
        /// </summary>
        private void RowEditorControl_Collapse_Command(TreeListNode node)
        {
            node.Expanded = false;
            if (node.Nodes != null)
            {
                foreach (TreeListNode n in node.Nodes)
                {
                    RowEditorControl_Collapse_Command(n);
                }
            }
        }

        /// <summary>
        /// Handler for the visible card.
        /// </summary>
        void card_GetViews(object sender, GetViews_EventArgs e)
        {
            GetCardViews(e);
        }

        /// <summary>
        /// Handler for the worker's card and statusCard.
        /// </summary>
        void card_GetViews1(object sender, GetViews_EventArgs e)
        {
            GetCardViews1(e);
        }

        public Calculation.Database.Row SelectedRow
        {
            get { return tree.SelectedRow; }
            set {tree.SelectedRow=value; }
        }


        /// <summary>
        /// Adds CoefsObjectView to whatever view types the card has already collected.
        /// </summary>
        public virtual void GetCardViews(GetViews_EventArgs e)
        {
            e.ViewsTypes.Add(typeof(CoefsObjectView));
        }
        /// <summary>
        /// When the card has objects, replaces all view types with ContentRowView alone; with no
        /// objects the list is left unchanged.
        /// </summary>
        public virtual void GetCardViews1(GetViews_EventArgs e)
        {
            if (e.Objects.Count>0)
            {
                e.ViewsTypes.Clear();
                e.ViewsTypes.Add(typeof(ContentRowView));
            }
        }

        /// <summary>
        /// Unhooks the static database event, disposes the wrapper only when this control created
        /// it, detaches the tree from the row before disposing it, and unhooks the timers. Clearing
        /// UpdateControlStatusTask makes a running worker leave its loop and dispose its own card
        /// and controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DBMessagesService.AfterObjectChanges -= DBMessagesService_AfterObjectChanges;

            // loadedObject starts true and becomes false only when LoadObject receives a
            // ContentObjectRow, which belongs to the caller.
            if (loadedObject && Object!=null)
                Object.Dispose();
            Object = null;

            if (card != null)
                card.Dispose();
            if (tree != null)
            {
                tree.Object = null;
                tree.Row = null;
                tree.Dispose();
            }
            if (statusCard != null) statusCard.Dispose();
            statusCard = null;


            refreshAllTimer.Tick -= RefreshAllTimer_Tick;
            refreshTreeTimer.Tick -= RefreshTreeTimer_Tick;
            updateTreeTimer.Tick -= UpdateTreeTimer_Tick;


            UpdateControlStatusTask = null;

            base.Dispose(disposing);
            if (tree != null)
            {
                tree.Dispose();
                tree = null;
            }
        }

        /// <summary>
        /// Creates the tree, splitter and card; panel1, contextMenu and ck come from the base
        /// control. The tree is docked left at 343 px and the card fills the rest. The
        /// SetChildIndex calls leave the order card, splitter, tree, panel1; WinForms docks from
        /// the highest index down, so panel1 is placed first, then the tree, the splitter and
        /// finally the filling card.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tree = new ObjectLinkTree();
            this.collapsibleSplitter1 = new CollapsibleSplitter();
            this.card = new Card();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 29);
            this.panel1.Size = new System.Drawing.Size(901, 493);
            // 
            // tree
            // 
            this.tree.AutoFilter = false;
            this.tree.Comparer = null;
            this.tree.CreateStatusColumn = true;
            this.tree.CreateSubchapters = true;
            this.tree.CreateTypeColumn = true;
            this.tree.Dock = System.Windows.Forms.DockStyle.Left;
            this.tree.EnableEditing = false;
            this.tree.FilterAutoload = true;
            this.tree.FilterChapter = null;
            this.tree.FilterName = "RowEditorFilter";
            this.tree.Location = new System.Drawing.Point(0, 29);
            this.tree.LockFilter = false;
            this.tree.MultiSelect = false;
            this.tree.Name = "tree";
            this.tree.OptionsBehavior.AllowIncrementalSearch = true;
            this.tree.OptionsBehavior.Editable = false;
            this.tree.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;
            this.tree.OptionsView.ShowCheckBoxes = true;
            this.tree.OptionsView.ShowIndicator = false;
            this.tree.PopupMenu = null;
            this.tree.SelectedLink = null;
            this.tree.SelectedObjects = new object[0];
            this.tree.SetNodesStyle = true;
            this.tree.ShowChildRows = false;
            this.tree.ShowEmptyLinkTemplates = true;
            this.tree.ShowLinks = true;
            this.tree.ShowLinkTemplates = false;
            this.tree.ShowRow = true;
            this.tree.Size = new System.Drawing.Size(343, 493);
            this.tree.SuspendUpdateExpanding = false;
            this.tree.TabIndex = 1;
            this.tree.UseCachedObject = false;
            this.tree.SelectedChanged += new System.EventHandler(this.tree_SelectionChanged);
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.tree;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(343, 29);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 2;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = VisualStyles.Mozilla;
            // 
            // card
            // 
            this.card.Dock = System.Windows.Forms.DockStyle.Fill;
            this.card.Location = new System.Drawing.Point(351, 29);
            this.card.LockMessages = false;
            this.card.Name = "card";
            this.card.Size = new System.Drawing.Size(550, 493);
            this.card.TabIndex = 3;
            this.card.UseCachedObject = true;
            this.card.Changed += new System.EventHandler(this.card_Changed);
            this.card.GetViews += new GetViews_EventHandler(this.card_GetViews);
            // 
            // RowEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.card);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.tree);
            this.Name = "RowEditorControl";
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.Size = new System.Drawing.Size(901, 545);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.tree, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter1, 0);
            this.Controls.SetChildIndex(this.card, 0);
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Tree1, Tree and Selected expose the same tree and selection as SelectedRow; the Card
        /// setter replaces the field without moving the Changed or GetViews handlers to the new
        /// card.
        /// </summary>
        internal ObjectLinkTree Tree1 { get { return tree; } }
        public Row Selected { get{return tree.SelectedRow;} set{tree.SelectedRow=value;} }
        protected ObjectLinkTree Tree { get { return tree; } }
        public Card Card { get { return card; } set { card = value; } }
    }
}
