/*
 * Hosts a designed data form and keeps its child controls bound to a list of database objects.
 * Slot 0 of that list is read as the form's Row and slot 1 as its Link. SetObjects and SetObject
 * push the objects down the control tree through IDataFormElement, and the control listens to each
 * object's Changed and ChangedProperty events to raise its own Changed event, store the Row's
 * values per user and schedule a deferred refresh. A static database-message handler merges edits,
 * saves and deletes from elsewhere into the held objects, their child rows and their links.
 * Commands go on a toolbar and context menu that are built on first use, and each click or status
 * query goes to the command's Manager or to this control's virtual Execute or Status. The counters
 * behind LockChanged, LockRefresh and BeginUpdate nest, so each lock or begin call needs a
 * matching release.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraBars;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Database.Interfaces;
using Calculation.Controls.Converters;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Calculation.Service;
using Service;
using Calculation.Controls.CardViews;
using Calculation.Controls.RowEditor;
using Calculation.Editors;
using Calculation.Controls.Forms;
using Calculation.Controls.Dialogs;
using Calculation.Controls.CommonControls;
using Calculation.Interfaces;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Data-form host control. Its many interface members are mostly virtual defaults that return
    /// null, false or empty lists, and script subclasses override them; the working parts are
    /// object binding, change propagation, commands and refresh.
    /// </summary>
    [ToolboxBitmap(typeof(FormTextBox), "ToolBox.Page Breaks.png")]
    [Designer(typeof(FormUserControlDesigner))]
    public class FormUserControl : DevExpress.XtraEditors.XtraUserControl, global::Interfaces.IFormControl, Calculation.Database.IFormula,
        global::Interfaces.IScript, global::Interfaces.IScript2, Calculation.Interfaces.IMessagesLocked, Calculation.Interfaces.ICommandManager,
        Calculation.Database.Interfaces.ICreateReport, Calculation.Database.Interfaces.ICreateDocument, Calculation.Database.ICustomActions,
        Calculation.Database.Interfaces.IDatabaseScript, Calculation.Controls.Interfaces.IFormScript, Calculation.Controls.Interfaces.ICopyPaste,
        Calculation.Database.Interfaces.ICustomCreateReports
    {
        /// <summary>
        /// When set, a change lock on this card also counts as a change lock here (see
        /// IsLockedChanged).
        /// </summary>
        internal global::Calculation.Controls.Card Card;
        /// <summary>
        /// The objects the form shows. Entries may be null; Row reads slot 0 and Link reads slot 1.
        /// Only SetObjects and SetObject replace entries, because they also move the Changed and
        /// ChangedProperty subscriptions.
        /// </summary>
        private Calculation.Database.DBObjectList objects;
        /// <summary>
        /// Row built on demand by the Row getter from Chapter when no objects are held. It is
        /// cached so later reads return the same instance.
        /// </summary>
        internal Calculation.Database.Row row;
        /// <summary>
        /// Null until InitBars runs, and InitBars and InsertCommand test it for null so the bars
        /// are built only once.
        /// </summary>
        private DevExpress.XtraBars.BarManager formBarManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        /// <summary>
        /// Created by InitBars and null before that, so code that reaches it must first make sure
        /// the bars exist.
        /// </summary>
        protected DevExpress.XtraBars.PopupMenu contextMenu;
        /// <summary>
        /// Debounces refreshes: Refresh restarts the timer and each Tick stops it, so a burst of
        /// Refresh calls gives one deferred pass over the child controls 100 ms after the last
        /// call.
        /// </summary>
        private Timer refreshTimer = new Timer();
        /// <summary>
        /// Outside the designer the control subscribes to database change messages; the refresh
        /// timer is wired in both modes.
        /// </summary>
        public FormUserControl()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                DoubleBuffered = true;

                Padding = new Padding(0);
                Margin = new Padding(0);


                // The event is static, so the service keeps a reference to this control until
                // Dispose removes the handler.
                Calculation.Database.Service.DBMessagesService.AfterObjectChanges += DBMessagesService_AfterObjectChanges;
            }
            refreshTimer.Interval = 100;
            refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);
        }

        /// <summary>
        /// Merges a database change notification into the held objects. For each changed object it
        /// scans every slot and copies fields into equal but distinct instances, including
        /// object-typed property values. For a held Row it also adds, updates or removes child rows
        /// whose ParentObjId points at it and links whose RowId points at it. Nothing happens while
        /// caching is on, while the control is hidden or detached, or while this control or an
        /// ancestor locks messages.
        /// </summary>
        public virtual void DBMessagesService_AfterObjectChanges(object sender, AfterDBObjectActionEventArgs e)
        {
            if (this.UseCached)
                return;

            if (!Visible)
                return;

            if (Parent == null)
                return;

            if (MessagesServiceLocked())
                return;


            // Blocks change propagation while fields are copied, so the copies don't fire
            // OnChanged through obj_Changed; UnLockChanged at the end releases the lock.
            LockChanged();
            if (objects != null)
            {
                bool changed = false;


                // Entries with a null Object are skipped; every other entry is compared with every
                // held slot.
                foreach (var x in e.Objects)
                {
                    if (x.Object == null)
                        continue;
                    

                    for (int j = 0; j < objects.Count; j++)
                    {
                        if (objects[j] == null)
                            continue;

                        Calculation.Database.ObjectBase rowObj = objects[j] as Calculation.Database.ObjectBase;
                        // The == test matches equal objects, and the ReferenceEquals test excludes
                        // the very instance already held, so fields are never copied onto
                        // themselves.
                        if (objects[j] == x.Object && !ReferenceEquals(objects[j], x.Object))
                        {
                            objects[j].CopyDataFields(x.Object);
                            // Only this direct-slot copy sets changed; property, child-row and
                            // link updates below don't cause SetObjects to run again.
                            changed = true;
                        }

                        if (rowObj is Calculation.Database.IElementWithProperties)
                        {
                            // Each property template of type Object or Row is read through the
                            // indexer, and a value equal to the changed object takes its fields.
                            foreach (PropertyTemplate prop in (rowObj as IElementWithProperties).PropertiesTemplates)
                            {
                                if(prop.Type == PropertyType.Object || prop.Type == PropertyType.Row)
                                {
                                    DBObject val = (rowObj as IElementWithProperties)[prop.Name] as DBObject;
                                    if (val != null && val == x.Object)
                                    {
                                        val.CopyDataFields(x.Object);
                                    }
                                }
                            }

                        }

                        if (rowObj is Calculation.Database.Row)
                        {

                            Calculation.Database.Row row = rowObj as Calculation.Database.Row;


                            // A changed Row counts as a child of the held row when its ParentObjId
                            // equals the held row's Id; a zero ParentObjId never counts.
                            if (x.Object is Calculation.Database.Row)
                            {
                                Calculation.Database.Row rw = x.Object as Calculation.Database.Row;
                                if (rw.ParentObjId != 0 && rw.ParentObjId == rowObj.Id)
                                {

                                    // The existing child is found by ObjectId, and that value is
                                    // shared by the Edit, Save and Delete branches below.
                                    Calculation.Database.ObjectBase existObj = row.ChildRows.FindByObjectId(rw.ObjectId) as Calculation.Database.ObjectBase;
                                    // Save also runs this block, so on a Save an existing child is
                                    // updated here and the next block finds it and adds no
                                    // duplicate.
                                    if (x.Action == DBObjectAction.Edit || x.Action == DBObjectAction.Save)
                                    {
                                        if (existObj != null)
                                            if (!ReferenceEquals(rw, existObj))
                                                existObj.CopyDataFields(rw);

                                    }

                                    if (x.Action == DBObjectAction.Save)
                                    {
                                        // The child is added as a clone, not as the notified
                                        // instance, and only when no child with that ObjectId is
                                        // held yet.
                                        Calculation.Database.ObjectBase childRow = rw.Clone(false,false) as Calculation.Database.ObjectBase;
                                        if(row.ChildRows.FindByObjectId(childRow.ObjectId)== null)
                                            row.AddChildRow(childRow);
                                    }

                                    // A deleted child is removed from ChildRows, its ProductId and
                                    // ObjectId are set to Guid.Empty and it is flagged Deleted,
                                    // which also changes the instance other holders may share.
                                    if (x.Action == DBObjectAction.Delete)
                                    {
                                        if (existObj != null)
                                        {
                                            row.RemoveChildRow(existObj);
                                            existObj.ProductId = Guid.Empty;
                                            existObj.ObjectId = Guid.Empty;
                                            existObj.SetFlag(Calculation.Database.ObjectFlags.Deleted);
                                        }

                                    }
                                }
                            }


                            // Links are matched to the held row by RowId; the existing one is
                            // looked up in OwnLinks by ObjectId.
                            if (x.Object is Calculation.Database.Link)
                            {
                                Calculation.Database.Link link = x.Object as Calculation.Database.Link;

                                if (link.RowId == row.Id)
                                {
                                    Calculation.Database.Link existLink = row.OwnLinks.FindByObjectId(link.ObjectId) as Calculation.Database.Link;
                                    if (x.Action == DBObjectAction.Edit || x.Action == DBObjectAction.Save)
                                    {
                                        // Edit and Save copy fields only for links whose Row is
                                        // set and that are not the held instance itself.
                                        if (link.Row != null)
                                            if (existLink != null)
                                                if (!ReferenceEquals(link, existLink))
                                                    existLink.CopyDataFields(link);
                                    }

                                    if (x.Action == DBObjectAction.Save)
                                    {
                                        if (link.Row != null)
                                        {
                                            
                                            // The new link is added as a clone. As in the
                                            // child-row branch, the ObjectId lookup keeps a second
                                            // Save notification for the same link from adding it
                                            // again.
                                            Calculation.Database.Link newLink = link.Clone(false, false) as Link;
                                            if (existLink == null)
                                                row.AddLink(newLink);
                                        }
                                        
                                    }


                                    // On Delete the held link is flagged Deleted first and then
                                    // removed from OwnLinks. Links without a Row are left alone.
                                    if (x.Action == DBObjectAction.Delete)
                                    {
                                        if (link.Row != null)
                                        {
                                            Calculation.Database.ObjectBase rowExisted = null;

                                            if (existLink != null)
                                            {

                                                existLink.SetFlag(Calculation.Database.LinkFlags.Deleted);


                                                row.RemoveLink(existLink);

                                            }
                                        }
                                    }
                                }

                            }


                        }
                    }
                }

                // Re-running SetObjects rebinds every child control to the updated slot objects.
                if(changed)
                SetObjects(objects);
            }
            UnLockChanged();
        }

        /// <summary>
        /// Builds the bar manager, a Tools bar (bar1), a status bar (bar3), top and bottom dock
        /// controls and the context menu. It does nothing once the manager exists. Both bars start
        /// hidden; InsertCommand and Init show bar1 when they put items on it.
        /// </summary>
        private void InitBars()
        {
            if (formBarManager1 != null)
                return;

            // The popup menu is created inside this container, which Dispose disposes.
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }

            this.formBarManager1 = new FormBarManager();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.contextMenu = new DevExpress.XtraBars.PopupMenu(components);
            ((System.ComponentModel.ISupportInitialize)(this.formBarManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();

            this.formBarManager1.AllowCustomization = false;
            this.formBarManager1.AllowMoveBarOnToolbar = false;
            this.formBarManager1.AllowQuickCustomization = false;
            // bar3 is registered as the manager's status bar below, so it can only dock at the
            // bottom.
            this.formBarManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { this.bar1, this.bar3 });
            this.formBarManager1.DockControls.Add(this.barDockControlTop);
            this.formBarManager1.DockControls.Add(this.barDockControlBottom);
            // Ties the manager to this control, so the dock controls and bars belong to it.
            this.formBarManager1.Form = this;
            this.formBarManager1.MaxItemId = 0;
            this.formBarManager1.StatusBar = this.bar3;

            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(10, 10);
            this.barDockControlTop.Size = new System.Drawing.Size(562, 29);

            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(10, 386);
            this.barDockControlBottom.Size = new System.Drawing.Size(562, 23);

            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.Visible = false;

            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            this.bar3.Visible = false;

            this.contextMenu.Manager = this.formBarManager1;
            this.contextMenu.Name = "contextMenu";
            // BeforePopup decides, item by item, what the menu shows each time it opens.
            this.contextMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(popupMenu_BeforePopup);
            // Makes contextMenu this control's right-click menu, so it opens from anywhere on the
            // form that doesn't handle the click itself.
            this.formBarManager1.SetPopupContextMenu(this, this.contextMenu);

            ((System.ComponentModel.ISupportInitialize)(this.formBarManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
        }

        /// <summary>
        /// Refreshes command status first so each item's Enabled is current, then shows only
        /// enabled items and cancels the popup when none is enabled. Example: with three links of
        /// which one is enabled, a one-item menu opens; with all three disabled, nothing opens.
        /// </summary>
        private void popupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            UpdateStatus();

            bool hasEnabled = false;
            for (int i = 0; i < contextMenu.ItemLinks.Count; i++)
            {
                if (contextMenu.ItemLinks[i].Item.Enabled)
                {
                    hasEnabled = true;
                    contextMenu.ItemLinks[i].Visible = true;
                }
                else
                {
                    contextMenu.ItemLinks[i].Visible = false;
                }
            }

            if (!hasEnabled)
                e.Cancel = true;
        }

        /// <summary>
        /// Each command is asked for its status by its Manager, or by this control's virtual Status
        /// when it has none. Status returns false here and is meant to be overridden.
        /// </summary>
        public virtual void UpdateStatus()
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (commands[i].Manager != null)
                    commands[i].Manager.Status(commands[i]);
                else
                    Status(commands[i]);
            }
        }

        /// <summary>
        /// Cleared at the start and end of Save; nothing else in this class fills it.
        /// </summary>
        private Calculation.Database.DBObjectList changedObjs = new Calculation.Database.DBObjectList();

        #region IFormControl Members

        private ViewType viewType = ViewType.None;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewType ViewType
        {
            get
            {
                return viewType;
            }
            set
            {
                viewType = value;
            }
        }

        /// <summary>
        /// All commands created by InsertCommand, in creation order. UpdateStatus walks them, and
        /// FindCommand looks them up by name.
        /// </summary>
        private ControlCommandList commands = new ControlCommandList();
        protected ControlCommandList Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }

        public Command FindCommand(string name)
        {
            return commands.FindCommand(name);
        }
        /// <summary>
        /// Removes only the command's toolbar link. The command stays in commands and keeps its
        /// context menu link, so UpdateStatus still reaches it.
        /// </summary>
        public void RemoveCommand(string name)
        {
            Command com = commands.FindCommand(name);
            if (com != null)
            {

                DevExpress.XtraBars.BarItemLink info = CommandHelper.GetInfo1(this.bar1.ItemLinks, com.GetToolBarButton());
                bar1.ItemLinks.Remove(info);


            }
        }

        /// <summary>
        /// Puts the command on the toolbar only, just before the toolbar button of the command
        /// named nextCom.
        /// </summary>
        public Command InsertCommand(string name, string text, Image image, string nextCom)
        {
            return InsertCommand(name, text, image, nextCom, true, false);
        }

        /// <summary>
        /// Creates a command and a single BarButtonItem that serves both as the toolbar button and
        /// as the context menu entry. The bars are built on first use. The position comes from
        /// nextCom's index among bar1's links, and the same index is used for the menu list, so
        /// menu order follows toolbar order only while the two lists line up.
        /// </summary>
        public Command InsertCommand(string name, string text, Image image, string nextCom, bool toolbarItem, bool contextMenuItem, bool beginGroup = false, BarItem parentContextMenuItem = null)
        {
            if (formBarManager1 == null)
            {
                InitBars();
            }

            // The image is passed on only if it is a Bitmap; any other Image type arrives as null.
            Command com = commands.AddCommand(name, image as Bitmap);
            Command index = commands.FindCommand(nextCom);
            int nextIndex = -1;
            if (index != null)
            {

                // nextIndex stays -1 when nextCom is null or unknown, and -1 means append at the
                // end.
                nextIndex = CommandHelper.GetInfo(bar1.ItemLinks, index.GetToolBarButton());
            }

            // Every command created here routes its clicks through ToolStripMenuItem_Click.
            com.Clicked += ToolStripMenuItem_Click;


            DevExpress.XtraBars.BarButtonItem item = new DevExpress.XtraBars.BarButtonItem();
            item.Caption = text;
            item.Glyph = com.Image;
            item.Name = name;
            // The item's Tag holds its Command, so bar code can find the command from the item.
            item.Tag = com;

            if (contextMenuItem)
            {

                DevExpress.XtraBars.BarItemLink menulink = null;
                if (parentContextMenuItem == null)
                {
                    if (nextIndex == -1)
                        menulink = this.contextMenu.ItemLinks.Add(item);
                    else
                        menulink = this.contextMenu.ItemLinks.Insert(nextIndex, item);
                }
                else
                {
                    // A parent that is a plain button rather than a sub-item is turned into a
                    // sub-item through CommandHelper, and the new entry is then added under it.
                    BarSubItem parentSubItem = parentContextMenuItem as DevExpress.XtraBars.BarSubItem;
                    if (parentSubItem == null)
                    {
                        parentSubItem = CommandHelper.ButoonItemToBarSubItem(formBarManager1, parentContextMenuItem as DevExpress.XtraBars.BarButtonItem, this.contextMenu.ItemLinks, 2);
                    }
                    if (nextIndex == -1)
                        menulink = parentSubItem.ItemLinks.Add(item);
                    else
                        menulink = parentSubItem.ItemLinks.Insert(nextIndex, item);
                }
                com.AddContextMenuItem(item, menulink);


                // BeginGroup makes the bar library draw a separator before the entry.
                menulink.BeginGroup = beginGroup;
            }



            if (toolbarItem)
            {
                // Links are forced to exist and bar1 is made visible before the item is added, so
                // the toolbar shows from its first command.
                formBarManager1.ForceLinkCreate();
                bar1.Visible = true;


                DevExpress.XtraBars.BarItemLink link = null;
                if (nextIndex == -1)
                    link = bar1.ItemLinks.Add(item);
                else
                    link = bar1.ItemLinks.Insert(nextIndex, item);
                com.AddToolBarItem(item, link);

                LinkPersistInfo info = GetPersistInfo1(bar1.LinksPersistInfo, item);


                link.BeginGroup = beginGroup;

            }



            // Caption is set last, after the item and its links exist.
            com.Caption = text;
            return com;
        }



        /// <summary>
        /// The sender is the Command that raised Clicked. A command with a Manager runs there;
        /// otherwise it goes to this control's virtual Execute(ICommand), which does nothing here.
        /// </summary>
        protected void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((sender as Command).Manager != null)
                (sender as Command).Manager.Execute(sender as Command);
            else
                Execute((sender as Command));
        }

        /// <summary>
        /// Returns the first persist entry whose item has the same Name as the given item, or null
        /// when none matches.
        /// </summary>
        public static LinkPersistInfo GetPersistInfo1(LinksInfo infos, BarItem item)
        {

            LinkPersistInfo link = null;
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].Item.Name == item.Name)
                    return infos[i];
            }
           
            return link;
        }

        /// <summary>
        /// Adds the command at the end, because a null nextCom gives nextIndex -1.
        /// </summary>
        public Command AddCommand(string name, string text, Image image, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false, BarItem parentContextMenuItem = null)
        {
            return InsertCommand(name, text, image, null, toolbarItem, contextMenuItem, beginGroup, parentContextMenuItem);
        }
        #endregion



        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
        }
        /// <summary>
        /// Key of the per-user setting that holds this form's serialized Row, one key for each
        /// DataFormName; for example a form named Orders uses "RowSettingsStr_Orders".
        /// </summary>
        private string RowSettingsStr
        {
            get
            {
                return "RowSettingsStr_" + DataFormName.ToString();
            }
        }

        /// <summary>
        /// At run time it may restore the Row's saved values from the current user's setting, then
        /// binds the Row and runs Init once. Restoring happens only if the chapter has properties
        /// and saving is enabled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Each FormRow component gets a back-reference to this control before any binding
            // happens.
            foreach (var x in FormRows)
            {
                x.FormUserControl = this;
            }

            if (!DesignMode)
            {
                this.AutoSize = false;
                this.AutoScroll = true;
                this.AutoScrollMargin = Size.Empty;
            }

            if (!DesignMode)
            {
                
                
                // Only forms whose chapter defines properties take part in saving values and
                // binding the Row.
                if (Chapter != null && Chapter.Properties.Count > 0)
                {
                    // Any failure while reading, decoding or applying the saved values is
                    // swallowed, and the form still binds its Row below.
                    try
                    {
                        // Reads the Base64 string that OnObjectPropertyChanged writes under the
                        // same key; null means nothing has been saved yet.
                        string key = User.CurrentUser.GetProperty(this.RowSettingsStr);
                        if (key != null)
                        {
                            IxsafenStream ps = new IxsafenStream(Convert.FromBase64String(key));
                            ObjectBase oldRow = Chapter.LoadObject(ps) ;
                            // The global view option is the default. The form's SaveFormValues set
                            // to Yes or No overrides it, and Inherited keeps it.
                            bool save = Calculation.Service.Options.Instance.ViewOptions.SaveFormsValues;
                            if (this.SaveFormValues == SaveFormsValuesMode.Yes) save = true;
                            if (this.SaveFormValues == SaveFormsValuesMode.No) save = false;
                            // Values are applied only when the live Row still belongs to this
                            // Chapter.
                            if (oldRow != null && Row.Chapter == Chapter && save)
                            {
                                Dictionary<string, object> props = 
                                (oldRow as IElementWithProperties).GetProperties();
                                foreach (KeyValuePair<string, object> x in props)
                                {
                                    object val = x.Value;
                                    // Properties flagged SaveSeparately are skipped. Multi-value
                                    // values are cloned so the restored row doesn't share a list
                                    // with the row just loaded.
                                    if (!Row.PropertyFlagExist(x.Key, PropertyFlags.SaveSeparately))
                                    {

                                        if (val is Calculation.Database.IMultiValue)
                                        {
                                            val = (val as ICloneable).Clone();
                                        }
                                        Row[x.Key] = val;
                                    }
                                }

                                // Link properties hold Guids. Multi-value ones are cloned from the
                                // loaded row; single ones are written with SetDBValue only when
                                // the saved Guid differs from the current one.
                                Dictionary<string, Guid> propsLinks = 
                                    (oldRow as IElementWithProperties).GetLinkProperties();
                                foreach (KeyValuePair<string, Guid> x in propsLinks)
                                {
                                    if (!Row.PropertyFlagExist(x.Key, PropertyFlags.SaveSeparately))
                                    {
                                        if (Row.PropertiesTemplates[x.Key].MultiValue && (oldRow as IElementWithProperties)[x.Key] is Calculation.Database.IMultiValue)
                                        {
                                            Row[x.Key] = ((oldRow as IElementWithProperties)[x.Key] as ICloneable).Clone();
                                        }
                                        else
                                        {
                                            Guid val = Row.GetLinkValue(x.Key);

                                            if (x.Value != val)
                                            {
                                                Row.SetDBValue(x.Key, x.Value);

                                            }
                                        }
                                    }
                                }
                            }

                            
                        }

                    }
                    catch  
                    {

                    }


                    // When objects are already set, only slot 0 is replaced by Row and slots such
                    // as the Link are kept; otherwise a one-element list holding Row is bound.
                    if (Objects != null && Objects.Count > 0)
                    {
                            SetObject(Row, 0);

                    }
                    else
                    {
                        SetObjects(Row);
                    }
                }
                // InitInternal runs Init only the first time, even if the control loads again.
                InitInternal();
                if (Row != null)
                    UpdateStatus();
            }

        }



        /// <summary>
        /// At run time it resets auto-scroll and stores the first size as MinimumDialogSize. After
        /// that, when no FormLayoutControl is inside, it sets AutoScrollMinSize to that minimum
        /// plus 20 pixels each way: 400x300 gives 420x320. In the designer every resize overwrites
        /// MinimumDialogSize.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);


            if (!DesignMode)
            {
                this.AutoSize = false;
                this.AutoScroll = true;
                this.AutoScrollMargin = Size.Empty;
                this.AutoScrollMinSize = Size.Empty;



                if (this.DesignMode)
                    AutoScrollMinSize = Size;
                if (!sizeSetted && AutoScrollMinSize == Size.Empty)
                {
                }


                // minimumDialogSize is tested here, not the MinimumDialogSize property, because
                // the property reports Size.Empty when nothing has been stored.
                if (!minimumDialogSize.HasValue)
                {
                    MinimumDialogSize = Size;
                }
                else
                {
                    if (this.FormLayoutControl == null)
                        AutoScrollMinSize = new Size(MinimumDialogSize.Width + 20,
                                             MinimumDialogSize.Height + 20);
                }

            }
            else
            {



                MinimumDialogSize = Size;
               

            }
            // Set after the first resize in either mode.
            sizeSetted = true;


        }


        private bool sizeSetted = false;

        /// <summary>
        /// Inherited means the global SaveFormsValues view option decides, as OnLoad shows.
        /// </summary>
        private SaveFormsValuesMode saveFormValues = SaveFormsValuesMode.Inherited;
        public SaveFormsValuesMode SaveFormValues
        {
            get
            {
                return saveFormValues;
            }
            set
            {
                saveFormValues = value;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Inside a FormDialog the minimum scroll size is cleared.
            if (Parent is FormDialog)
            {
                AutoScrollMinSize = Size.Empty;
            }

          
        }

        #region IControl Members

        public Control FindControl(string name)
        {
            return FindControl(this, name);
        }

        /// <summary>
        /// Depth-first search that includes the starting control itself; it returns the first
        /// control whose Name matches, or null.
        /// </summary>
        public Control FindControl(Control c, string name)
        {
            if (c.Name == name) return c;
            else
            {
                foreach (Control child in c.Controls)
                {
                    Control res = FindControl(child, name);
                    if (res != null) return res;
                }
                return null;
            }
        }
        #endregion


        bool initialized = false;
        /// <summary>
        /// The initialized flag makes Init run once however often this is called; Init itself sets
        /// the flag.
        /// </summary>
        internal void InitInternal()
        {

            if (initialized)
                return;
            Init();
        }


        /// <summary>
        /// Sets the flag first, then adds a right-aligned help button to the toolbar when the
        /// designer container holds a FormInfoButton, and updates command status. Overrides should
        /// call the base method so the flag is set.
        /// </summary>
        protected virtual void Init()
        {

            initialized = true;

            if (FormInfoButton != null)
            {
                InitBars();
                
                BarButtonItem item = new BarButtonItem();
                item.Caption = "Помощь";

                item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(menuItem_ItemClick);
                item.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
                item.Glyph =  ImageHelper.LoadImage(typeof(FormUserControl), "Calculation.Controls.Resources.about.png"); ;

                this.bar1.Visible = true;
                // A control at the back of the z-order docks first, so the top dock control takes
                // the outermost top edge above other docked children.
                this.barDockControlTop.SendToBack();
                DevExpress.XtraBars.BarItemLink link = this.bar1.ItemLinks.Add(item);

            }
            UpdateStatus();

        }

        /// <summary>
        /// Help opens through the FormInfoButton component; it is found again on each click.
        /// </summary>
        private void menuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            FormInfoButton.ShowHelp();
        }

        /// <summary>
        /// Hides the base property: reads give SizeF.Empty and writes are ignored, so any scaling
        /// dimensions set through this property have no effect.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new SizeF AutoScaleDimensions
        {
            get
            {
                return SizeF.Empty;
            }
            set
            {
            }
        }


        /// <summary>
        /// Always reports Font scaling and ignores writes made through this property.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new AutoScaleMode AutoScaleMode
        {
            get
            {
                return AutoScaleMode.Font;
            }
            set
            {
            }
        }

        /// <summary>
        /// Breaks into the debugger only in debug mode with a debugger attached, and only when the
        /// form has no name or FormEditor.FindEditor returns an editor for it.
        /// </summary>
        protected void Break()
        {
            if (Calculation.Service.Options.Instance.ViewOptions.DebugMode && Debugger.IsAttached)
            {
                if (string.IsNullOrEmpty(DataFormName) || FormEditor.FindEditor(DataFormName) != null)
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Finds the form control of the active UI in this order: the active FormDialog's
        /// UserControl, then the selected FormCardView of an active CardForm, then the active
        /// document window as a RowEditorForm, an AppWindow hosting the control directly, or a
        /// CardViewForm. The first two are tried only when the main form is not the active one.
        /// Returns null when nothing matches.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static FormUserControl ActiveFormUserControl
        {
            get
            {
                if (Form.ActiveForm != ServiceManager.Instance.MainForm)
                {
                    FormDialog dialog = Form.ActiveForm as FormDialog;
                    if (dialog != null)
                    {
                        return dialog.UserControl;
                    }

                    CardForm cardForm = Form.ActiveForm as CardForm;
                    if (cardForm != null)
                    {
                        global::Calculation.Controls.Card card = cardForm.Card;
                        if (card != null)
                        {
                            FormCardView view = card.SelectedView as FormCardView;
                            if (view != null && view.FormControl != null)
                                return view.FormControl;
                        }
                    }

                }

                IxsafenToolWindow w = ServiceManager.Instance.ActiveDocumentWindow;
                if (w is RowEditorForm)
                {
                    RowEditorForm form = w as RowEditorForm;
                    global::Calculation.Controls.Card card = form.Card;
                    if (card != null)
                    {
                        FormCardView view = card.SelectedView as FormCardView;
                        if (view != null && view.FormControl != null)
                            return view.FormControl;
                    }
                }

                if (w is AppWindow)
                {
                    if ((w as AppWindow).Child is FormUserControl)
                        return (w as AppWindow).Child as FormUserControl;

                }

                if (w is CardViewForm)
                {
                    global::Calculation.Controls.Card card = (w as CardViewForm).Card;
                    if (card != null)
                    {
                        FormCardView view = card.SelectedView as FormCardView;
                        if (view != null && view.FormControl != null)
                            return view.FormControl;
                    }
                }


                return null;
            }
        }

        /// <summary>
        /// Nearest ancestor that is an IxsafenToolWindow, or null when there is none.
        /// </summary>
        public IxsafenToolWindow ParentWindow
        {
            get
            {
                Control c = this.Parent;
                while (c != null)
                {
                    if (c is IxsafenToolWindow) break;
                    c = c.Parent;
                }



                return c as IxsafenToolWindow;
            }
        }
        /// <summary>
        /// Activates every document window that shows this control, either as an AppWindow's child
        /// or as the selected view of a CardViewForm's card.
        /// </summary>
        public void ActivateWindow()
        {


            foreach (var z in ServiceManager.Instance.AllDocumentWindows)
            {
                if (z is AppWindow)
                {
                    if ((z as AppWindow).Child == this)
                    {
                        (z as AppWindow).Activate();
                    }


                }
                if (z is CardViewForm)
                {
                    global::Calculation.Controls.Card card = (z as CardViewForm).Card;
                    if (card != null)
                    {
                        FormCardView view = card.SelectedView as FormCardView;
                        if (view != null && view.FormControl == this)
                        {
                            (z as CardViewForm).Activate();
                        }
                    }
                }
               
            }
        }

        /// <summary>
        /// Collects open form controls whose DataFormName equals name exactly. For card windows
        /// only the selected view counts. With pinned set, only windows whose document is pinned
        /// are included.
        /// </summary>
        public static List<FormUserControl> FindFormUserControls(string name, bool pinned=false)
        {
            List<FormUserControl> list = new List<FormUserControl>();
            foreach (var item in ServiceManager.Instance.AllDocumentWindows)
            {
                if (pinned && !item.Document.Pinned) continue;
                if (item is AppWindow)
                {
                    if ((item as AppWindow).Child is FormUserControl && ((item as AppWindow).Child as FormUserControl).DataFormName == name)
                        list.Add((item as AppWindow).Child as FormUserControl);
                }

                if (item is CardViewForm)
                {
                    global::Calculation.Controls.Card card = (item as CardViewForm).Card;
                    if (card != null)
                    {
                        FormCardView view = card.SelectedView as FormCardView;
                        if (view != null && view.FormControl != null && 
                            view.FormControl.DataFormName == name)
                            list.Add(view.FormControl);
                    }
                }
                

            }

            return list;
        }


        /// <summary>
        /// Nesting depth of BeginUpdate calls, read by IsUpdating.
        /// </summary>
        private int updating = 0;


        /// <summary>
        /// Walks from this control up through its parents and returns true at the first
        /// IMessagesLocked control whose LockMessages is set. Since this control implements the
        /// interface, its own flag counts as well.
        /// </summary>
        private bool MessagesServiceLocked()
        {
            SortedList<DateTime, int> legators = new SortedList<DateTime, int>();

            for (Control c = this; c != null; c = c.Parent)
            {
                if (c is IMessagesLocked)
                {
                    IMessagesLocked msg = (IMessagesLocked)c;

                    if (msg.LockMessages)
                    {
                        return true;
                    }
                }
            }


            return false;
        }


        /// <summary>
        /// Null until the first run-time resize, or until something assigns MinimumDialogSize.
        /// </summary>
        private Size? minimumDialogSize = null;
        [Browsable(true)]
        public Size MinimumDialogSize
        {
            get
            {
                if (minimumDialogSize.HasValue)
                    return minimumDialogSize.Value;
                else
                    return Size.Empty;
                
            }
            set
            {
                minimumDialogSize = value;
            }
        }

        public virtual bool OnMessagesService_AfterObjectChanges(AfterObjectChangesEventArgs e)
        {

            return false;
        }

        /// <summary>
        /// Sets ShowCachedCard on the given control, if it is an IShowCard, and then on each
        /// descendant, depth first.
        /// </summary>
        private void SetUseCachedCard(bool value, Control control)
        {
            if (control is IShowCard)
            {
                ((IShowCard)control).ShowCachedCard = value;
            }

            foreach (Control child in control.Controls)
            {
                SetUseCachedCard(value, child);
            }
        }

        /// <summary>
        /// Named values kept per control instance, for scripts.
        /// </summary>
        private Dictionary<string, object> variables = new Dictionary<string, object>();

        public Dictionary<string, object> Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// Returns null for a missing name, which looks the same as a name stored with a null
        /// value.
        /// </summary>
        public object GetVariable(string name)
        {
            if (Variables.ContainsKey(name))
                return Variables[name];
            else
                return null;
        }
        /// <summary>
        /// Adds the name or overwrites its value.
        /// </summary>
        public void SetVariable(string name,object value)
        {
            Variables[name]=value;

        }

        public virtual void Execute(params object[] values)
        {
        }
        /// <summary>
        /// The skin's Control color is applied as BackColor before each paint, so a skin change
        /// shows at the next repaint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var rc = ClientRectangle;
            Skin skin = CommonSkins.GetSkin(UserLookAndFeel.Default);
            SkinElement skinElement = skin[CommonSkins.SkinSelection];
            var skinColor = skin.Colors["Control"];
            BackColor = skinColor;
            
            base.OnPaint(e);
            Draw(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        private void Draw(PaintEventArgs e)
        {
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
        }

        private Calculation.Database.ChapterElement chapter = null;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ChapterElement Chapter
        {
            // Creates the chapter on first read once a Part is active. It is flagged Deleted and
            // gets a new ObjectId, DataFormName as its script name, the part's AllChapters as
            // parent and Name plus "Chapter" as its type; a control named OrderForm gets
            // "OrderFormChapter". Returns null while no part is active.
            get
            {
                if (chapter == null && Part.ActivePart != null)
                {

                    chapter = new Calculation.Database.ChapterElement();
                    chapter.ScriptName = DataFormName;
                    chapter.SetFlag(ObjectFlags.Deleted);
                    chapter.Type = this.Name + "Chapter";
                    chapter.ObjectId = Guid.NewGuid();
                    chapter.ViewIndex = 0;
                    chapter.ParentChapter = Part.ActivePart.Config.AllChapters;
                    
                    chapter.Part = Part.ActivePart;



                }


                // RowsType is looked up until it is found. FirstOrDefault takes whichever type
                // comes first in the assembly that matches either name, so an exact match is not
                // preferred over FormUserControlChapter.
                if (chapter != null && chapter.RowsType == null)
                {


                    Type type = null;
                    if(chapter.Type != null)
                        type = LoadableTypes(this.GetType().Assembly).FirstOrDefault(x => x.Name == chapter.Type || x.Name == "FormUserControlChapter");
                    if(type!=null)
                        chapter.RowsType = type;
                }
                return chapter;
            }
        }

        // Under Mono the types built on WPF do not load (it has no PresentationFramework): the others are searched.
        internal static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // ex.Types has a null entry for each type that failed to load; only those are
                // dropped.
                return ex.Types.Where(x => x != null).ToArray();
            }
        }

        private string dataFormName = "";
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DataFormName
        {
            get
            {
                return dataFormName;
            }
            set
            {
                dataFormName = value;
            }
        }


        /// <summary>
        /// The getter serializes Properties again on every read, and the setter deserializes the
        /// bytes into Properties. The field only mirrors the last value.
        /// </summary>
        private byte[] propertiesBody = null;
        [Browsable(false)]
        public byte[] PropertiesBody
        {
            get
            {
                propertiesBody = GetObject();
                return propertiesBody;
            }
            set
            {
                propertiesBody = value;
                SetObject(propertiesBody);
            }
        }

        /// <summary>
        /// Returns null when there are no properties; otherwise it returns the whole serialized
        /// stream, read from position 0.
        /// </summary>
        public byte[] GetObject()
        {
            if (Properties == null || Properties.Count == 0) return null;
            else
            {

                IxsafenStream stream = new IxsafenStream();

                SerializeHelper.Save(stream, Properties);


                byte[] b = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(b, 0, (int)stream.Length);
                return b;
            }


        }


        /// <summary>
        /// A null array is ignored. The cast throws if the stored bytes don't load as a
        /// PropertyTemplateList.
        /// </summary>
        public void SetObject(byte[] obj)
        {
            if (obj != null)
            {

                IxsafenStream stream = new IxsafenStream(obj);


                PropertyTemplateList list = (PropertyTemplateList)SerializeHelper.Load(stream, typeof(PropertyTemplateList));
                
                // Assigned through Properties, so the list is dropped while Chapter is null.
                Properties = list;


            }
        }
        /// <summary>
        /// Forwards to Chapter.Properties. Reads give null and writes are dropped while no Chapter
        /// exists, that is, while no Part is active.
        /// </summary>
        [Browsable(true)]
        [DisplayName(@"Свойства")]
        [Description(@"Свойства данных формы")]
        [Category("Данные")]
        [Editor(typeof(PropertyTemplatesEditor), typeof(UITypeEditor)),
            TypeConverter(typeof(Calculation.Controls.Converters.PropertyTemplatesConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PropertyTemplateList Properties
        {
            get
            {
                if (Chapter != null)
                    return Chapter.Properties;
                else return null;
            }
            set
            {
                if (Chapter != null)
                    Chapter.Properties = value;


            }
        }

        private bool useCached = false;
        [Browsable(false)]
        public bool UseCached
        {
            get
            {
                return useCached;
            }
            // While IgnoreCachedCard is set, writes are ignored and the descendants keep their
            // ShowCachedCard values.
            set
            {
                if (!IgnoreCachedCard)
                {
                    useCached = value;



                    SetUseCachedCard(value, this);
                }

            }
        }

        private bool ignoreCached = false;
        [Browsable(true)]
        [DisplayName("Игнорировать кеширование карточки")]
        public bool IgnoreCachedCard
        {
            get { return ignoreCached; }
            set { ignoreCached = value; }
        }


        /// <summary>
        /// Nesting count for LockRefresh; UnLockRefresh never takes it below zero.
        /// </summary>
        private int lockedRefresh = 0;
        public void LockRefresh()
        {

            lockedRefresh++;
        }

        public void UnLockRefresh()
        {
            if (lockedRefresh > 0)
                lockedRefresh--;
        }

        public bool IsLockedRefresh
        {
            get
            {
                return lockedRefresh > 0;
            }
        }

        /// <summary>
        /// Nesting count for LockChanged. Extra UnLockChanged calls stop at zero instead of going
        /// negative.
        /// </summary>
        int lockedChange = 0;
        public void LockChanged()
        {


            lockedChange++;
        }

        public void UnLockChanged()
        {


            if (lockedChange > 0)
                lockedChange--;
        }

        /// <summary>
        /// A change lock on the Card also counts, so IsLockedChanged can be true while this
        /// control's own counter is zero.
        /// </summary>
        public bool IsLockedChanged
        {
            get
            {
                if (Card != null && Card.IsLockedChanged)
                    return true;

                return lockedChange > 0;
            }
        }

        List<FormRow> formRows = null;

        /// <summary>
        /// At run time the list is filled once by reading the private components field of the
        /// runtime type through reflection and keeping its FormRow components. GetField doesn't
        /// return private fields declared in base classes, so a subclass without its own components
        /// field gets an empty list. In the designer the list is rebuilt from the site's container
        /// on every read.
        /// </summary>
        public List<FormRow> FormRows
        {
            get
            {
                if (!DesignMode)
                {
                    if (formRows == null)
                    {
                        formRows = new List<FormRow>();
                        IContainer cont = null;

                        FieldInfo @field = this.GetType().GetField("components", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
                        if (@field != null)
                        {
                            cont = @field.GetValue(this) as IContainer;
                        }

                        if (cont != null)
                        {
                            foreach (var x in cont.Components)
                            {
                                if (x is FormRow)
                                {
                                    formRows.Add(x as FormRow);
                                }
                            }
                        }


                    }
                }
                else
                {
                    formRows = new List<FormRow>();
                    foreach (var x in this.Container.Components)
                    {
                        if (x is FormRow)
                        {
                            formRows.Add(x as FormRow);
                        }
                    }
                }
                return formRows;
            }
        }

        bool firstShow = true;


        /// <summary>
        /// In order: begin a layout update, call OnBeforeSetObjects, put each auto-created
        /// FormRow's Row into its Index slot, move the object event handlers from the old list to
        /// the new one, run the hooks, push the list to every child control, call OnAfterSetObjects
        /// for a non-empty list, update command status and layout captions, and end the update.
        /// </summary>
        public virtual void SetObjects(DBObjectList objs)
        {
            if(!IsDisposed)
                BeginUpdate();
            if (!IsDisposed)
            {
                OnBeforeSetObjects(objs);
                foreach (var x in FormRows)
                {
                    if (x.AutoCreate)
                        objs[x.Index] = x.Row;
                }
            }


            // The old objects lose both handlers before the list is replaced, so they stop raising
            // into this control.
            if (objects != null)
            {
                foreach (var x in objects)
                {
                    if (x != null)
                    {
                        x.Changed -= obj_Changed;
                        x.ChangedProperty -= Obj_ChangedProperty;
                    }
                }
            }

            objects = objs;
            
            // Once disposed, the new list is stored and the old handlers are released, but nothing
            // is rebound; Dispose relies on this to detach from every object.
            if (IsDisposed)
                return;

            if (objects != null)
            {
                foreach (var x in objects)
                {
                    if (x != null)
                    {
                        x.Changed += new Calculation.Database.DBObject.IsChanged_EventHandler(obj_Changed);
                        x.ChangedProperty += new Calculation.Database.DBObject.IsChangedProperty_EventHandler(Obj_ChangedProperty);
                    }
                }

            }
            OnSetObjects();
            OnBeforeUpdateControls();
            SetObjects(this, objects);

            if (objects != null && objects.Count > 0)
            {
                OnAfterSetObjects();
            }
            UpdateStatus();
            FormLayoutControl layout = this.FormLayoutControl;
            if (layout != null)
            {
                layout.UpdateLayoutItemText();
            }

            
            EndUpdate();

        }

        /// <summary>
        /// Hook called after the new list is stored and subscribed, before child controls are
        /// rebound.
        /// </summary>
        public virtual void OnSetObjects()
        {


        }

        /// <summary>
        /// Hook called after the child controls are bound, and only for a non-empty list.
        /// </summary>
        public virtual void OnAfterSetObjects()
        {


        }

        /// <summary>
        /// Hook that may change the list before FormRow rows are put in and before anything is
        /// subscribed.
        /// </summary>
        public virtual void OnBeforeSetObjects(DBObjectList objs)
        {


        }

        /// <summary>
        /// Called once, at the first visibility change.
        /// </summary>
        public virtual void OnShown()
        {


        }

        public virtual void OnAfterShowView()
        {


        }
        
        /// <summary>
        /// OnShown fires at the first visibility change, whether the control becomes visible or
        /// hidden, and never again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (firstShow)
            {
                OnShown();
            }
            firstShow = false;


        }

        /// <summary>
        /// Searched depth first on every read and not cached, so adding or removing a layout
        /// control takes effect at once.
        /// </summary>
        private FormLayoutControl FormLayoutControl
        {
            get
            {
                return FindFormLayoutControl(this);
            }
        }

        private FormLayoutControl FindFormLayoutControl(Control c)
        {
            foreach (Control control in c.Controls)
            {
                if (control is FormLayoutControl) return control as FormLayoutControl;
                var result = FindFormLayoutControl(control);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }


        IContainer components = null;
        protected virtual IContainer FormComponents
        {
            get
            {
                return components;
            }
        }
        /// <summary>
        /// Same reflection as FormRows, but not cached: it returns the first FormInfoButton in the
        /// runtime type's components container, or null.
        /// </summary>
        private FormInfoButton FormInfoButton
        {
            get
            {
                Type t = this.GetType();
                FieldInfo cField = t.GetField("components", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
                if (cField != null)
                {
                    object val = cField.GetValue(this);
                    IContainer container = val as IContainer;
                    if (container != null)
                    {
                        foreach (var x in container.Components)
                        {
                            if (x is FormInfoButton) return x as FormInfoButton;
                        }

                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Ignored while changes are locked or the control is detached. For a sender flagged
        /// Deleted, as an object or as a link, OnObjectChanged and so Changed are skipped. A named
        /// property is still passed to OnObjectPropertyChanged.
        /// </summary>
        void obj_Changed(object sender, IsChanged_EventArgs e)
        {

            if (!IsLockedChanged && Parent != null)
            {
                bool do_it = false;
                if (e.Object is Calculation.Database.ObjectBase)
                {
                    if ((e.Object as Calculation.Database.ObjectBase).FlagExist(ObjectFlags.Deleted))
                    {
                        do_it = true;
                    }
                }

                if (e.Object is Calculation.Database.BaseLink)
                {
                    if ((e.Object as Calculation.Database.BaseLink).FlagExist(LinkFlags.Deleted))
                    {
                        do_it = true;
                    }
                }

                if (!do_it)
                    OnObjectChanged();

                if (e.PropertyName != null)
                    OnObjectPropertyChanged(sender as DBObject, e.PropertyName);
            }
        }

        /// <summary>
        /// Besides passing the property on, it calls Refresh, which restarts the debounce timer.
        /// </summary>
        void Obj_ChangedProperty(object sender, IsChanged_EventArgs e)
        {
            if (!IsLockedChanged && Parent != null)
            {
                if (e.PropertyName != null)
                    OnObjectPropertyChanged(sender as DBObject, e.PropertyName);

                Refresh();
            }
        }

        /// <summary>
        /// Wraps one object in a new list; a null object gives a one-element list holding null.
        /// </summary>
        public void SetObjects(DBObject obj)
        {
            DBObjectList list = new DBObjectList();
            list.Add(obj);
            SetObjects(list);
        }

        /// <summary>
        /// Unhooks control_Changed from every descendant form control, depth first. Dispose uses
        /// it.
        /// </summary>
        private void DisposeObjects(Control control)
        {

            foreach (Control c in control.Controls)
            {
                if (c is Calculation.Controls.FormsDesigner.Controls.BaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.BaseFormControl).Changed -= control_Changed;
               }

                if (c is Calculation.Controls.FormsDesigner.Controls.IBaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.IBaseFormControl).Changed -= control_Changed;
                }

                DisposeObjects(c);


            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so a control keeps one subscription however
        /// often this runs. A FormExternalForm receives the list itself but its children are not
        /// visited.
        /// </summary>
        public void SetObjects(Control control, DBObjectList objs)
        {
            foreach (Control c in control.Controls)
            {
                if (c is Calculation.Controls.FormsDesigner.Controls.BaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.BaseFormControl).Changed -= control_Changed;
                    (c as Calculation.Controls.FormsDesigner.Controls.BaseFormControl).Changed += control_Changed;
                }

                if (c is Calculation.Controls.FormsDesigner.Controls.IBaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.IBaseFormControl).Changed -= control_Changed;
                    (c as Calculation.Controls.FormsDesigner.Controls.IBaseFormControl).Changed += control_Changed;
                }

                if (c is IDataFormElement)
                {
                    (c as IDataFormElement).SetObjects(objs);
                }
                if (!(c is FormExternalForm)) SetObjects(c, objs);
                // Layout controls repaint right after their children are bound.
                if (c is FormLayoutControl)
                {
                    c.Refresh();
                }

            }
        }

        /// <summary>
        /// Passes one object and its slot index down the tree. Reaching a FormExternalForm ends the
        /// whole walk, so later siblings and the rest of the tree are not visited.
        /// </summary>
        public void SetObject(Control control, DBObject obj, int index)
        {
            foreach (Control c in control.Controls)
            {
                if (c is Calculation.Controls.FormsDesigner.Controls.BaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.BaseFormControl).Changed -= control_Changed;
                    (c as Calculation.Controls.FormsDesigner.Controls.BaseFormControl).Changed += control_Changed;
                }

                if (c is Calculation.Controls.FormsDesigner.Controls.IBaseFormControl)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.IBaseFormControl).Changed -= control_Changed;
                    (c as Calculation.Controls.FormsDesigner.Controls.IBaseFormControl).Changed += control_Changed;
                }

                if (c is Calculation.Controls.FormsDesigner.Controls.IDataFormElement)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.IDataFormElement).SetObject(obj, index);
                    if (c is FormExternalForm)
                    {
                        return;
                    }
                }

                SetObject(c, obj, index);

            }
        }

        /// <summary>
        /// Calls OnUpdateControls and then rebinds the current objects, inside a nested update.
        /// </summary>
        public virtual void UpdateControls()
        {
            BeginUpdate();
            OnUpdateControls();
            SetObjects(objects);
            
            EndUpdate();
        }

        public virtual void OnUpdateControls()
        {

        }

        public virtual void OnBeforeUpdateControls()
        { 
        
        }



        /// <summary>
        /// The layout's BeginUpdate runs on every call, and the layout only gets its EndUpdate
        /// while updating is above zero, so calls must come in pairs.
        /// </summary>
        public void BeginUpdate()
        {
            FormLayoutControl layout = this.FormLayoutControl;
            if (layout != null)
                layout.BeginUpdate();

            updating++;
        }
        /// <summary>
        /// Each matched EndUpdate also refreshes the layout, so nested pairs refresh it once per
        /// level.
        /// </summary>
        public void EndUpdate()
        {
            if (updating > 0)
            {
                updating--;
                FormLayoutControl layout = this.FormLayoutControl;
                if (layout != null)
                {
                    layout.EndUpdate();
                    layout.Refresh();
                }
            }
        }

        public bool IsUpdating
        {
            get
            {
                return updating > 0;
            }
        }

     

        /// <summary>
        /// Grows the list with nulls until index exists, moves the event handlers from the old
        /// occupant to obj, and binds obj in the child controls. Example: with Count 1 and index 3,
        /// missing is 2, so three nulls are appended, Count becomes 4 and slot 3 then takes obj.
        /// With Count 0 and index 2, the list becomes null, null, obj.
        /// </summary>
        public virtual void SetObject(DBObject obj, int index)
        {

            if (objects == null) objects = new DBObjectList();
            if (objects.Count <= index)
            {
                int missing = index - objects.Count;
                for (int i = 0; i <= missing; i++)
                {
                    if (i == index)
                    {
                        objects.Add(obj);
                    }
                    else
                        objects.Add(null);
                }
            }

            if (objects[index] != null)
            {
                objects[index].ChangedProperty -= new Calculation.Database.DBObject.IsChangedProperty_EventHandler(Obj_ChangedProperty);
                objects[index].Changed -= obj_Changed;
            }
            objects[index] = obj;

            if (obj != null)
            {
                obj.Changed += new Calculation.Database.DBObject.IsChanged_EventHandler(obj_Changed);
                obj.ChangedProperty += new Calculation.Database.DBObject.IsChangedProperty_EventHandler(Obj_ChangedProperty);
                
            }

            // Only the controls are told about this one slot; the hooks and command status that
            // SetObjects runs are not called here.
            SetObject(this, obj, index);
        }

        public virtual void OnBeforeSave(System.ComponentModel.CancelEventArgs e) { }

        DBObjectList check = new DBObjectList();
        DBObjectList saved = new DBObjectList();
        /// <summary>
        /// Saves every held object under a change lock so saving raises no Changed. An ObjectBase
        /// with a ContentObjectRow saves itself and that row with Save(false). Any other ObjectBase
        /// goes through FullRowSaver.SaveAll, and a non-ObjectBase uses Save(false).
        /// </summary>
        public virtual void Save()
        {
            LockChanged();
            try
            {
                changedObjs.Clear();
                saved.Clear();

            
                FullRowSaver fullSaver = new Calculation.Database.FullRowSaver();

                if (objects != null)
                {
                    // Walks a snapshot array, so handlers that change objects while saving don't
                    // break the loop.
                    DBObject[] objs = objects.ToArray();
                    foreach (var obj in objs)
                    {
                        ObjectBase objb = obj as ObjectBase;
                        if (objb != null)
                        {
                            if (objb.ContentObjectRow != null)
                            {
                                objb.Save(false);
                                objb.ContentObjectRow.Save(false);
                            }
                            else
                                fullSaver.SaveAll(objb);
                        }
                        else
                        {
                            if (obj != null) obj.Save(false);
                        }
                    }
                }
                changedObjs.Clear();
                saved.Clear();
            }

            finally
            {
                // The lock is released even when a save throws, and the exception still reaches
                // the caller.
                UnLockChanged();
            }
        }

        /// <summary>
        /// Calls Save on every IDataFormSaveable descendant, depth first.
        /// </summary>
        private void Save(Control control)
        {
            foreach (Control c in control.Controls)
            {
                if (c is Calculation.Controls.FormsDesigner.Controls.IDataFormSaveable)
                {
                    (c as Calculation.Controls.FormsDesigner.Controls.IDataFormSaveable).Save();
                }
                Save(c);
            }
        }



        /// <summary>
        /// Child controls report edits here; under a change lock they are dropped.
        /// </summary>
        private void control_Changed(object sender, EventArgs e)
        {
            if (!IsLockedChanged)
                OnChanged();
        }


        private EventHandler changed;
        public event EventHandler Changed
        {
            add
            {
                changed += value;
            }
            remove
            {
                changed -= value;
            }
        }

        /// <summary>
        /// Raises Changed and then calls OnChanged on the nearest ancestor form control, which
        /// raises its own event and passes it further up. A change lock at any level stops the
        /// chain there.
        /// </summary>
        public virtual void OnChanged()
        {
            if (!IsLockedChanged)
            {
                if (changed != null)
                    changed(this, EventArgs.Empty);

                if (ParentUserControl != null)
                {
                    ParentUserControl.OnChanged();
                }
            }
        }

        /// <summary>
        /// Starts at Parent, so the result is never this control itself.
        /// </summary>
        private FormUserControl ParentUserControl
        {
            get
            {
                Control c = this;
                while (c != null)
                {
                    c = c.Parent;
                    if (c is FormUserControl)
                        return (FormUserControl)c;
                }
                return null;
            }
        }

        /// <summary>
        /// When the changed object is this Chapter's Row, the whole row is serialized to Base64 and
        /// stored for the user under RowSettingsStr, which OnLoad reads back. Any error, including
        /// a missing Connector, is logged and not thrown. The change is then passed to the owning
        /// FormDialog, if there is one.
        /// </summary>
        public virtual void OnObjectPropertyChanged(DBObject obj, string propertyName)
        {
            if (obj == Row && Row.Chapter == Chapter)
            {
                try
                {
                    IxsafenStream ps = new IxsafenStream();
                    Row.Save(ps);
                    string key = Convert.ToBase64String(ps.ToArray());
                    CurrentUser.SetProperty(this.RowSettingsStr, key);
                }
                catch (Exception ex)
                {
                    LogManager.Add(ex);
                }
            }

            FormDialog form = ExtensionsHelper.GetOwnerForm(this) as FormDialog;
            if (form != null)
            {
                form.OnObjectPropertyChanged(obj, propertyName);
            }

        }

        /// <summary>
        /// Routes object changes into the same Changed chain as control edits.
        /// </summary>
        public virtual void OnObjectChanged()
        {
            OnChanged();
        }

        private EventHandler cancelchanged;

        public event EventHandler CancelChanged
        {
            add
            {
                cancelchanged += value;
            }
            remove
            {
                cancelchanged -= value;
            }
        }

        /// <summary>
        /// Hook that Dispose calls before the containers are disposed.
        /// </summary>
        public virtual void DisposeControl() { }

       
        /// <summary>
        /// Raises CancelChanged; nothing in this class calls it.
        /// </summary>
        public virtual void OnCancelChanged()
        {

            if (cancelchanged != null)
                cancelchanged(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
        }

        /// <summary>
        /// Repaints now and restarts the debounce timer, whose tick refreshes the bound child
        /// controls later. Nothing is repainted when called off the UI thread, while hidden or
        /// detached, or during LockRefresh. The window image and caption of an ICaptionControl
        /// hosted in an AppWindow are updated in every case.
        /// </summary>
        public override void Refresh()
        {
            if (!InvokeRequired && Visible && Parent != null)
            {
                if (!IsLockedRefresh)
                {
                    // Stopping before starting resets the interval. Calls at 0, 50 and 120 ms give
                    // one tick at about 220 ms.
                    if (refreshTimer.Enabled) refreshTimer.Stop();
                    refreshTimer.Start();
                    base.Refresh();
                }
            }

            if (this is ICaptionControl)
            {
                AppWindow win = Parent as AppWindow;
                if (win != null)
                {
                    win.Image = (this as ICaptionControl).Image;
                    win.Text = (this as ICaptionControl).GetCaption();
                    win.TabText = (this as ICaptionControl).GetCaption();
                }
            }
        }

        /// <summary>
        /// Runs once per burst. Without a Row it only stops the timer; otherwise it refreshes the
        /// bound elements and then the layout.
        /// </summary>
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            refreshTimer.Stop();


            if (this.Row != null)
            {

                OnBeforeUpdateControls();
                Refresh(this);
                FormLayoutControl layout = this.FormLayoutControl;
                if (layout != null)
                {
                    layout.Refresh();
                }
            }
        }


        /// <summary>
        /// Refreshes only elements whose ObjectSetted is true, but walks into every child to find
        /// them.
        /// </summary>
        public void Refresh(Control control)
        {
            foreach (Control c in control.Controls)
            {
                if (c is IDataFormElement && (c as IDataFormElement).ObjectSetted) c.Refresh();
                Refresh(c);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList Objects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// Slot 1 as a Link; null when fewer than two objects are held or slot 1 isn't a Link.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Link Link
        {
            get
            {
                if (Objects != null && Objects.Count > 1)
                    return Objects[1] as Link;
                else
                    return null;
            }

        }
        /// <summary>
        /// Returns slot 0 as a Row. When objects are held but slot 0 isn't a Row, the result is
        /// null and no fallback is tried. With no objects it returns the cached row, or builds one
        /// from Chapter when the chapter has properties.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row Row
        {
            get
            {
                if (Objects != null && Objects.Count > 0)
                    return Objects[0] as Row;
                else if (row != null)
                    return row;
                else
                {
                    if (Chapter != null && Chapter.Properties.Count > 0)
                    {
                        Type rc = Chapter.RowsType;

                        // Repeats the Chapter getter's lookup by name, falls back to
                        // DBWrapperCreator.GetCodeType, and stores the result in RowsType even
                        // when it is null.
                        if (Chapter.Type != null)

                            rc = LoadableTypes(this.GetType().Assembly).FirstOrDefault(x => x.Name == Chapter.Type || x.Name == "FormUserControlChapter");


                        if (rc == null)
                            rc = DBWrapperCreator.GetCodeType(Chapter);

                        Chapter.RowsType = rc;

                        if (rc != null)
                        {
                            // The row needs a public parameterless constructor. It is flagged
                            // Deleted and initialized as new, and it is cached in row for later
                            // reads.
                            row = Activator.CreateInstance(rc) as Calculation.Database.Row;
                            row.Part = Chapter.Part;

                            row.Chapter = Chapter;
                            row.SetFlag(ObjectFlags.Deleted);
                            row.InitNew();
                            return row;
                        }

                    }
                    return null;
                }
            }

        }

        public virtual object GetValue(Property prop)
        {
            return null;
        }

        /// <summary>
        /// MessagesServiceLocked checks this flag on this control and on the ancestors of nested
        /// form controls, so setting it stops merging database messages into this control and into
        /// every form control inside it.
        /// </summary>
        private bool lockMessages = false;
        public bool LockMessages
        {
            get
            {
                return lockMessages;
            }
            set
            {
                lockMessages = value;
            }
        }

        /// <summary>
        /// Forms, Dialogs, Reports, Scripts, CurrentUser, CurrentPart, Query and Log all read
        /// through this connector, so each of them throws a NullReferenceException while it is
        /// unset.
        /// </summary>
        private IDatabaseConnector connector = null;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormManager Forms => Connector.ConnectorData.FormManager as FormManager;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DialogManager Dialogs => Connector.ConnectorData.DialogManager as DialogManager;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IReportManager Reports => Connector.ConnectorData.ReportManager;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDatabaseConnector Connector { get => connector; set => connector = value; }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScriptManager Scripts => Connector.ConnectorData.ScriptManager;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public User CurrentUser => Connector.ConnectorData.CurrentUser;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Part CurrentPart => Connector.ConnectorData.CurrentPart;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QueryBuilder Query => connector.ConnectorData.QueryBuilder;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Calculation.Service.LogManager Log => connector.ConnectorData.Log;

        #region IScript Members

        private bool isStatusControl = false;
        public bool IsStatusControl
        {
            get { return isStatusControl; }
            set { isStatusControl = value; }
        }

        /// <summary>
        /// Default report and document factories return null; overrides supply real ones.
        /// </summary>
        public virtual Document CreateReport(ReportNameStruct reportName, ObjectBaseList objects)
        {
            return null;
        }

        public virtual Calculation.Database.Row CreateDocument(Calculation.Database.ChapterElement docType, Calculation.Database.ObjectBase obj)
        {
            return null;
        }

        /// <summary>
        /// Barcode hooks return null unless overridden.
        /// </summary>
        public virtual string GetBarCode(object row)
        {
            return null;
        }

        public virtual dynamic CheckBarCode(string barcode)
        {
            return null;
        }



        /// <summary>
        /// Command hooks return false; InsertCommand and UpdateStatus route to them when a command
        /// has no Manager.
        /// </summary>
        public virtual bool Execute(ICommand sender)
        {
            return false;
        }


        public virtual bool Status(ICommand sender)
        {
            return false;
        }

        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        Calculation.Service.FasterReflect.FastReflector fastReflector = null;
        /// <summary>
        /// On a client, where DataSchema.Instance.Server is false, methods that
        /// Scripts.IsServerMethod flags run remotely through ExecuteMethodServer. All other methods
        /// run locally through a FastReflector created on first use.
        /// </summary>
        public virtual object ExecuteMethod(string name, object[] parameters)
        {
            if (!DataSchema.Instance.Server)
            {
                if (Scripts.IsServerMethod(this, name))
                {
                    return ExecuteMethodServer(name, parameters);
                }
            }

            // The reflector captures DataFormName when it is created; a later rename doesn't reach
            // it. HasMethod shares the same instance.
            if (fastReflector == null)
                fastReflector = new Calculation.Service.FasterReflect.FastReflector()
                {
                    ScriptObject = this,
                    ScriptName = DataFormName
                };




            return fastReflector.ExecuteMethod(name, parameters);
        }

        /// <summary>
        /// Sends the form name, method name and parameters to the connector's script service and
        /// returns its result.
        /// </summary>
        public virtual object ExecuteMethodServer(string name, object[] parameters)
        {
            IClientServerScriptService service = Connector.GetService<IClientServerScriptService>();
            return service.ExecuteMethod(DataFormName, name, parameters);
        }

        public virtual List<ICustomAction> GetActions()
        {
            return new List<ICustomAction>();
        }

        /// <summary>
        /// Matches on both Name and Caption against a fresh GetActions list, and returns null when
        /// none matches.
        /// </summary>
        public virtual ICustomAction GetAction(ICustomAction action)
        {
            return GetActions().Find(x => x.Name == action.Name && x.Caption == action.Caption);
        }

        public virtual ObjectBaseList CreateDocuments(Calculation.Database.ChapterElement docType, Calculation.Database.ObjectBaseList objects)
        {
            return new ObjectBaseList();
        }

        /// <summary>
        /// Checks only the local reflector, whether or not ExecuteMethod would send the call to the
        /// server.
        /// </summary>
        public bool HasMethod(string name)
        {
            if (fastReflector == null)
                fastReflector = new Calculation.Service.FasterReflect.FastReflector()
                {
                    ScriptObject = this,
                    ScriptName = DataFormName
                };




            return fastReflector.HasMethod(name);
        }

        /// <summary>
        /// Copy and paste hooks refuse by default.
        /// </summary>
        public virtual bool CanCopy(DBObject obj)
        {
            return false;
        }

        public virtual bool CanPaste(DBObject destination, DBObject obj)
        {
            return false;
        }

        public virtual bool Copy(DBObject obj)
        {
            return false;
        }

        public virtual bool Paste(DBObject destination, DBObject obj)
        {
            return false;
        }

        public virtual List<ICustomCreateReport> GetReports()
        {
            return new List<ICustomCreateReport>();
        }
        #endregion

        /// <summary>
        /// Runs in this order: dispose the designer container, call DisposeControl, dispose the
        /// runtime type's own components container found by reflection (for this class that is the
        /// same container again), unhook child handlers, call base Dispose, and then, when
        /// disposing, stop the timer, release the object subscriptions and remove the static
        /// message handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            DisposeControl();

            Type t = this.GetType();
            FieldInfo cField = t.GetField("components", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
            if (cField != null)
            {
                object val = cField.GetValue(this);
                IContainer container = val as IContainer;
                if (container != null)
                {
                    container.Dispose();
                }
            }

            DisposeObjects(this);

            base.Dispose(disposing);


            if (disposing)
            {
                refreshTimer.Stop();
                refreshTimer.Dispose();
                if (objects != null)
                {
                    // base.Dispose has already run, so IsDisposed makes SetObjects only detach
                    // handlers from the old objects and store the empty list.
                    SetObjects(new DBObjectList());
                }
                // Without this the static event would keep the disposed control reachable and keep
                // calling its handler.
                Calculation.Database.Service.DBMessagesService.AfterObjectChanges -= DBMessagesService_AfterObjectChanges;
            }
        }

        /// <summary>
        /// Sets the defaults: 10-pixel padding and margin, auto-size and auto-scroll, a 10-pixel
        /// scroll margin and a 582x419 size. At run time OnLoad and OnSizeChanged turn auto-size
        /// off and clear the scroll margin.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();

            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);


            this.AutoScroll = true;
            this.AutoScrollMargin = new System.Drawing.Size(10, 10);
            this.AutoSize = true;
            this.Margin = new System.Windows.Forms.Padding(10);
            this.Name = "FormUserControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(582, 419);

            this.minimumDialogSize = null;
            this.ResumeLayout(false);
        }
    }

}
