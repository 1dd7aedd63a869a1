/*
 * Shows the links of one parent row as nodes on a diagram, with a collapsible property grid for
 * the selected link, a toolbar and a status strip. Toolbar commands are registered in the
 * constructor. Execute runs them, and Status computes their visibility, enabled and checked state
 * from VisibleCommands and the current selection. Assigning Row replaces the diagram document with
 * an empty one bound to that row, and RefreshControl then fills it with one node per status of a
 * status schema row. AddLink and RemoveLinks change the row's links and raise Before/After events,
 * so a host can cancel, take over or react to each change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.BandedGrid;
using System.IO;
using Service;
using Calculation.Service;
using Calculation.Controls;
using Calculation.Controls.Interfaces;
using DevExpress.XtraTab;
using DevExpress;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using Calculation.BaseControls;
using Alneza.DiagramNet;
namespace Calculation.Controls
{
    /// <summary>
    /// Combines the diagram designer, the property grid and the command bar. It implements
    /// IShowCard and ISelectedItems so host code can treat it like the other data views and read
    /// its selection.
    /// </summary>
    public class IxsafenDataDesignerView : Calculation.Controls.IxsafenUserControl,
         System.ComponentModel.ISupportInitialize,  
         Calculation.Controls.IShowCard,
         Calculation.Controls.Interfaces.ISelectedItems
    {
        #region Designer

        private bool openCardForAllSelected = false;

        /// <summary>
        /// Настройки отображения страницы главы, из тех параметров, что можно задать
        /// перед указанием собствено страницы
        /// </summary>
        private Calculation.Database.ChapterViewOptions chapterViewOptions;

        /// <summary>
        /// Holds the checked state of every "Status." command, keyed by chapter caption plus
        /// command name. Two chapters with different captions therefore keep separate toggles,
        /// while views on the same chapter share them.
        /// </summary>
        private StatusCommandCheckedHelper dictStatusCommandChecked = new StatusCommandCheckedHelper();

        /// <summary>
        /// Read by AddLink: when true, each created object is shown in a RowDialog before its link
        /// is made; when false, the dialog step is skipped and treated as OK.
        /// </summary>
        private bool showCreateDialog = true;
        /// <summary>
        /// Устанавливать новый объект дочерним по отношению к выделенному
        /// </summary>
        private bool setNewAsChild = false;

        /// <summary>
        /// В режиме добавления строк
        /// </summary>
        private bool addMode = false;

        private bool useCachedRows = true;

        private bool showToolbar = true;

        private bool showHaveParent = false;

        private bool showStatus = true;

        private bool openCardModal = true;

        #region IShowCard Members

        public bool OpenCardForAllSelected
        {
            get { return openCardForAllSelected; }
            set { openCardForAllSelected = value; }
        }

        public bool ShowCreateDialog
        {
            get { return showCreateDialog; }
            set { showCreateDialog = value; }
        }

        public bool SetNewAsChild
        {
            get { return setNewAsChild; }
            set { setNewAsChild = value; }
        }

        /// <summary>
        /// Dispatches the toolbar commands by name; any other name not containing "Status." goes to
        /// the base control.
        /// </summary>
        public override bool Execute(Command sender)
        {
            switch (sender.CommandName)
            {
                case "Add":
                    // With all flags false, AddLink takes the branch that lets the user pick
                    // existing rows from the current chapter in a LinkDialog.
                    AddLink(false, false, false);
                    return true;
                case "AddLink":
                    AddConnection();
                    return true;
                case "Remove":
                    // Passing null makes RemoveLinks work on the designer's current selection.
                    RemoveLinks(null);
                    // The selected elements were just deleted from the document, so their resize
                    // handles are hidden too.
                    designer.HideResizeCorners();
                    return true;
                case "SelectAll":
                    designer.SelectAll();
                    // The property grid receives the whole selection list, not only a single
                    // object, so it can show shared properties.
                    pgLinkProps.SelectedObject = this.Selected;
                    return true;
                default:
                    // Contains is used, so any command name that has "Status." anywhere in it
                    // takes this branch.
                    if (sender.CommandName.Contains("Status."))
                    {
                        Calculation.Database.BaseChapter ch = this.Chapter;
                        if (ch is Calculation.Database.SelectionChapter)
                        {
                            // A selection chapter is resolved to the chapter it selects from, so
                            // the toggle is stored under the real chapter's caption.
                            ch = (ch as Calculation.Database.SelectionChapter).ChapterForSelection;
                        }
                        if (ch != null)
                        {
                            // Example: a chapter captioned "Orders" and the command "Status.New"
                            // give the key "Orders/Status.New".
                            string key = ch.Caption + "/" + sender.CommandName;
                            // The stored value is the opposite of the command's current Checked
                            // flag, so each execution toggles it. Status later copies it back into
                            // Checked.
                            dictStatusCommandChecked.SetStatusCommandChecked(key, !sender.Checked);
                        }
                        // Runs even when no chapter is resolved; in that case nothing is stored
                        // and only the command states are refreshed.
                        UpdateStatus();
                        return true;
                    }
                    else
                        return base.Execute(sender);
            }
        }

        public bool AddMode
        {
            get { return addMode; }
            set
            {
                addMode = value;
            }
        }

        public bool UseCachedRows
        {
            get { return useCachedRows; }
            set { useCachedRows = value; }
        }

        /// <summary>
        /// Command state is refreshed only while the control is attached to a parent and is not
        /// being disposed.
        /// </summary>
        public override bool NeedUpdateStatus()
        {
            return !this.IsDisposed && !this.Disposing && this.Parent != null;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Computes Visible, Enabled, Checked and HotKeyEnabled for each registered command. It
        /// returns true once it has handled a name and defers unknown names to the base control.
        /// </summary>
        public override bool Status(Command sender)
        {
            bool res = false;

            switch (sender.CommandName)
            {
                case "SelectAll":
                    // VisibleCommands set to None is treated like All, and the command is shown.
                    // Any other value shows the command only if its SelectAll flag is set.
                    sender.Visible = VisibleCommands == VisibleDesignerCommandEnum.None ? true :
                                 Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleDesignerCommandEnum.SelectAll);
                    sender.Enabled = true;
                    // The Ctrl+A hot key is active only while focus is inside this control and a
                    // child control is active, so the key is not taken from other views.
                    sender.HotKeyEnabled = this.ContainsFocus && this.ActiveControl != null;
                    return true;
                case "Add":
                    sender.Visible = VisibleCommands == VisibleDesignerCommandEnum.None ? true :
                                 Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleDesignerCommandEnum.AddRow);
                    Calculation.Database.BaseChapter chapterAdd = Chapter;
                    if (chapterAdd is Calculation.Database.SelectionChapter)
                    {
                        // A selection chapter of the Simple type gives no target chapter, which
                        // disables Add unless a BeforeCreateObject handler exists.
                        if (chapterAdd.ChapterType == Calculation.Database.ChapterType.Simple)
                            chapterAdd = null;
                        else chapterAdd = (chapterAdd as Calculation.Database.SelectionChapter).ChapterForSelection;
                    }
                    // When anything is selected, the chapter of the first selected link's child
                    // row replaces the view's chapter as the target. This assumes the selection
                    // holds Link objects.
                    if (Selected.Count > 0) chapterAdd = (Selected[0] as Calculation.Database.Link).ChildRow.Chapter;
                    // The target must be an IChapter or ISubChapter, have a data type and not be
                    // Simple. A null target fails the first "is" test, so the later calls are
                    // never reached.
                    res = (chapterAdd is Calculation.Database.IChapter || 
                        chapterAdd is Calculation.Database.ISubChapter)
                        && chapterAdd.GetDataType() != null && chapterAdd.ChapterType != ChapterType.Simple;
                    // Any BeforeCreateObject subscriber enables the command whatever the chapter
                    // checks returned.
                    sender.Enabled = res || BeforeCreateObject != null;
                    return true;
                case "AddLink":
                    sender.Visible = VisibleCommands == VisibleDesignerCommandEnum.None ? true :
                                     Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleDesignerCommandEnum.AddLink);

                    Calculation.Database.BaseChapter chAL = null;
                    // Adding a connection needs exactly two selected links whose child rows belong
                    // to the same chapter. With any other count, or different chapters, chAL stays
                    // null.
                    if (Selected.Count == 2)
                    {
                        chAL = (Selected[0] as Calculation.Database.Link).ChildRow.Chapter;
                        if ((Selected[1] as Calculation.Database.Link).ChildRow.Chapter != chAL) chAL = null;
                    }
                    res =  chAL != null && (chAL is Calculation.Database.IChapter || 
                                            chAL is Calculation.Database.ISubChapter)
                                    && chAL.GetDataType() != null &&  chAL.ChapterType != ChapterType.Simple;
                    sender.Enabled = res || BeforeCreateObject != null;
                    return true;
                case "Remove":
                    sender.Visible = VisibleCommands == VisibleDesignerCommandEnum.None ? true :
                                  Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleDesignerCommandEnum.Remove);

                    // Remove starts enabled only if something is selected. The loop below then
                    // keeps it enabled only if at least one selected object reports CanDelete.
                    sender.Enabled = (designer.Selected.Count > 0);
                    bool haveCanDelete = false;
                    if (sender.Enabled)
                    {
                        // Stops at the first deletable object. An empty selection skips the loop
                        // and leaves the command disabled.
                        foreach (Calculation.Database.DBObject d in designer.Selected)
                        {
                            if (d.CanDelete())
                            {
                                haveCanDelete = true;
                                break;
                            }
                        }
                    }
                    sender.Enabled = haveCanDelete;
                    return true;
                default:
                    if (sender.CommandName.Contains("Status."))
                    {
                        // Unlike the other commands, Status.* commands are visible only when
                        // VisibleCommands is exactly All; None hides them.
                        sender.Visible = VisibleCommands == VisibleDesignerCommandEnum.All;
                        Calculation.Database.BaseChapter ch = this.Chapter;
                        if (ch is Calculation.Database.SelectionChapter)
                        {
                            ch = (ch as Calculation.Database.SelectionChapter).ChapterForSelection;
                        }
                        if (ch != null)
                        {
                            string key = ch.Caption + "/" + sender.CommandName;
                            // Reads back the toggle stored by Execute under the same
                            // caption/command key. With no resolved chapter, Checked keeps its
                            // previous value.
                            sender.Checked = dictStatusCommandChecked.GetStatusCommandChecked(key);
                        }
                        return true;
                    }
                    else
                        return base.Status(sender);
            }
        }

        /// <summary>
        /// Показать панельку интрументов <see cref="bar"/>
        /// </summary>
        public bool ShowToolbar
        {
            get
            {
                return showToolbar;
            }
            set
            {
                showToolbar = value;
                // Writes straight to the base control's bar, so setting this property after
                // Dispose has cleared bar would fail.
                bar.Visible = showToolbar;
            }
        }

        /// <summary>
        /// Показывать объекты, которые не имеют родителя.
        /// </summary>
        public bool ShowHaveParent
        {
            get { return showHaveParent; }
            set 
            { 
                showHaveParent = value;
                // Only stores the flag and refreshes command states; no shown code in this control
                // reads it.
                UpdateStatus();
            }
        }

        /// <summary>
        /// Использовать кэшированные объекты при отображении строк
        /// </summary>
        public bool UseCachedObject
        {
            get
            {
                // Backed by showCachedCard, a field separate from the one behind the explicit
                // IShowCard.ShowCachedCard, so setting one does not change the other.
                return showCachedCard;
            }
            set { showCachedCard = value; }
        }

        #endregion

        /// <summary>
        /// Returns the assigned chapter or null. Setting it refreshes command states only when the
        /// reference actually changes.
        /// </summary>
        public Calculation.Database.BaseChapter Chapter
        {
            get
            {
                if (this.chapter != null)
                    return chapter;
                else return null;
            }
            set
            {
                if (this.chapter != value)
                {
                    this.chapter = value;
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Строка, предк для которой отображаются объекты, связи и пр.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Calculation.Database.Row Row
        {
            get { return row; }
            // Each assignment discards the current diagram and puts in a new empty
            // DesignerDocument whose ParentRow is the new row. No nodes are created here;
            // RefreshControl has to be called afterwards to fill it.
            set
            {
                row = value;
                // Resize handles belong to elements of the old document, so they are hidden before
                // that document is replaced.
                this.designer.HideResizeCorners();
                designer.Document = new Alneza.DiagramNet.DesignerDocument();
                (designer.Document as Alneza.DiagramNet.DesignerDocument).ParentRow = value;
            }
        }


        /// <summary>
        /// Repaints the designer and refreshes command states before the base refresh.
        /// </summary>
        public override void Refresh()
        {
            designer.Refresh();
            UpdateStatus();
            base.Refresh();
        }

        /// <summary>
        /// Обновить состояние отображения
        /// </summary>
        public void RefreshControl()
        {
            // Fills the current document from the row's status links. A row that is not a
            // StatusSchemaRow yields an empty list, so only DrawLinks and the refresh run.
            LinkList statuses = new LinkList();
            if (Row is StatusSchemaRow)
                statuses = (Row as StatusSchemaRow).GetSchemaStatuses();
            int i = 0;
            foreach (Calculation.Database.BaseLink link in statuses)
            {
                Calculation.Database.Row row = link.ChildRow as Calculation.Database.Row;
                // Default layout is a single column: status number i goes to (10, 10 + i*30). For
                // example, the third status (i = 2) is placed at (10, 70).
                int x = 10;
                int y = 10 + i * 30;
                // The additional properties are loaded first; otherwise cX and cY could not be
                // read from them.
                row.RowPropertyHelper.LoadAdditionalProperties();
                object oX = row.RowPropertyHelper.GetAdditionalPropertyValue("cX");
                object oY = row.RowPropertyHelper.GetAdditionalPropertyValue("cY");
                // Stored coordinates are used only when both cX and cY exist. If only one is
                // present, the default column position is kept.
                if (oX != null && oY != null)
                {
                    // Convert.ToInt32 throws if a stored value is a non-numeric string.
                    x = Convert.ToInt32(oX);
                    y = Convert.ToInt32(oY);
                }
                Alneza.DiagramNet.LinkNode st = new Alneza.DiagramNet.LinkNode(new Point(x, y), link as Calculation.Database.Link);
                // The label is updated before the node is added, so it is drawn with its text from
                // the start.
                st.UpdateLabel();
                designer.Document.AddElement(st);
                i++;
            }
            (designer.Document as Alneza.DiagramNet.DesignerDocument).DrawLinks();
            designer.Refresh();
            UpdateStatus();
        }


        #endregion

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Calculation.Database.LinkList Selected
        {
            // The selection lives in the designer. Reading or writing it here reads or writes the
            // designer's list directly.
            get { return this.designer.Selected; }
            set { this.designer.Selected = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Calculation.Database.DBObject SelectedObject
        {
            // Delegates to the designer's single selected object, which designer_ElementSelection
            // shows in the property grid.
            get { return this.designer.SelectedObject; }
            set { this.designer.SelectedObject = value; }
        }


        #region MyRegion

        /// <summary>
        /// ISupportInitialize is implemented with empty bodies; initialization needs no deferred
        /// work here.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }



        #endregion

        /// <summary>
        /// Событие обновления
        /// </summary>
        public event System.EventHandler RefreshDesigner;


        /// <summary>
        /// Вызывает RefreshDesigner
        /// </summary>
        /// <param name="e">Параметр события</param>
        protected virtual void OnRefreshDesigner(System.EventArgs e)
        {
            // Raises RefreshDesigner only when a handler is attached; the same check is used by
            // every On... method below.
            if (RefreshDesigner != null)
            {
                RefreshDesigner(this, e);
            }
        }

        public bool ShowStatus
        {
            get
            {
                return showStatus;
            }
            set
            {
                showStatus = value;
                // Shows or hides the status strip inherited from the base control, together with
                // the flag.
                statusStrip.Visible = showStatus;
            }
        }

        #region ISysBaseClass Members


        public bool OpenCardModal
        {
            get
            {
                return openCardModal;
            }
            set
            {
                openCardModal = value;
            }
        }

        #endregion


        #region Overrides of UserControl


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        #endregion

        #region События

        /// <summary>
        /// Событие, которое возникает после добавления связи
        /// </summary>
        public event LinkDataControlEventHandler AfterLinkAdded;
        /// <summary>
        /// Вызывает событие <see cref="AfterLinkAdded"/>
        /// </summary>
        /// <param name="e">Параметры события</param>
        /// 
        protected virtual void OnAfterLinkAdded(LinkDataControlEventArgs e)
        {
            // AddLink raises AfterLinkAdded once per link, after the link has been added to the
            // row.
            if (AfterLinkAdded != null)
            {
                AfterLinkAdded(this, e);
            }
        }

        /// <summary>
        /// Событие, которое срабатывает после добавления объектов, выбранных в LinkedObjectDialog <see cref="LinkedObjectDialog"/>
        /// Действия по работе с новыми объектами, кроме добавления связей можем сдесь выполнить
        /// </summary>
        public event System.EventHandler AfterObjectsAdded;


        /// <summary>
        /// Событие, которое возникает ДО добавления связи
        /// </summary>
        public event LinkDataControlEventHandler BeforeLinkAdded;
        /// <summary>
        /// Вызывает событие <see cref="BeforeLinkAdded"/>
        /// </summary>
        /// <param name="e">Параметры события</param>
        /// 
        protected virtual void OnBeforeLinkAdded(LinkDataControlEventArgs e)
        {
            // AddLink raises this before each dialog pass. A handler can set Cancel to stop
            // AddLink at once, or set Handled, optionally with its own Link, to skip the dialogs;
            // a supplied link is then attached like any other.
            if (BeforeLinkAdded != null)
            {
                BeforeLinkAdded(this, e);
            }
        }

        /// <summary>
        /// Событие, которое возникает после удаления связи
        /// </summary>
        public event LinkDataControlEventHandler AfterLinkRemoved;
        /// <summary>
        /// Вызывает событие <see cref="AfterLinkRemoved"/>
        /// </summary>
        /// <param name="e">Параметры события</param>
        /// 
        protected virtual void OnAfterLinkRemoved(LinkDataControlEventArgs e)
        {
            if (AfterLinkRemoved != null)
            {
                AfterLinkRemoved(this, e);
            }
        }


        /// <summary>
        /// Событие, которое возникает ДО помечания связи на удаление
        /// </summary>
        public event LinkDataControlEventHandler BeforeLinkRemoved;
        /// <summary>
        /// Вызывает событие <see cref="BeforeLinkRemoved"/>
        /// </summary>
        /// <param name="e">Параметры события</param>
        /// 
        protected virtual void OnBeforeLinkRemoved(LinkDataControlEventArgs e)
        {
            // RemoveLinks raises this for each deletable link. Cancel skips only that link, and
            // the loop goes on with the rest.
            if (BeforeLinkRemoved != null)
            {
                BeforeLinkRemoved(this, e);
            }
        }

        /// <summary>
        /// Событие, которое возникает ДО создания нового объекта
        /// </summary>
        public event ObjectEventHandler BeforeObjectCreated;
        protected virtual void OnBeforeObjectCreated(ObjectEventArgs e)
        {
            if (BeforeObjectCreated != null)
            {
                BeforeObjectCreated(this, e);
            }
        }

        /// <summary>
        /// Событие, которое срабатывает перед вызовом страницы объекта по команде "Добавить"
        /// новый объект в данном событии тоже получен, но еще в любой момент мы можем изменить
        /// если конечный результат при вызове страницы - ОК (ок в диалоге)
        /// в обратном случае можно отменить это действие
        /// если нет зарегистрированных обработчиков для BeforeObjectCreated, то и событие не генерируется
        /// а значит мы работаем в обычном режиме
        /// </summary>
        public event ObjectEventHandler BeforeCreateObject;
        /// <summary>
        /// The Status method only checks whether this event has subscribers, and any subscriber
        /// enables the Add and AddLink commands.
        /// </summary>
        protected virtual void OnBeforeCreateObject(ObjectEventArgs e)
        {
            if (BeforeCreateObject != null)
            {
                BeforeCreateObject(this, e);
            }
        }

        public event ObjectEventHandler BeforeObjectDeleted;
        protected virtual void OnBeforeObjectDeleted(ObjectEventArgs e)
        {
            if (BeforeObjectDeleted != null)
            {
                BeforeObjectDeleted(this, e);
            }
        }

        public event ObjectEventHandler AfterObjectDeleted;
        protected virtual void OnAfterObjectDeleted(ObjectEventArgs e)
        {
            if (AfterObjectDeleted != null)
            {
                AfterObjectDeleted(this, e);
            }
        }


        #endregion

        #region Members

        /// <summary>
        /// Defaults to All, so every command, including Status.*, is shown until a host narrows the
        /// set.
        /// </summary>
        private VisibleDesignerCommandEnum visibleCommandEnum = VisibleDesignerCommandEnum.All;

        /// <summary>
        /// Список команд, видимых на панели инструментов
        /// </summary>
        public VisibleDesignerCommandEnum VisibleCommands
        {
            get
            {
                return visibleCommandEnum;
            }
            set
            {
                visibleCommandEnum = value;
                // Command states are not refreshed at design time, where the runtime command set
                // is not built.
                if (!DesignMode) UpdateStatus();
            }
        }

        #endregion

        #region ISysAdvContainer Members

        private bool iShowCardShowCachedCard = false;
        /// <summary>
        /// Explicit IShowCard implementation with its own backing field, independent of
        /// UseCachedObject.
        /// </summary>
        bool IShowCard.ShowCachedCard
        {
            get
            {
                return iShowCardShowCachedCard;
            }
            set
            {
                iShowCardShowCachedCard = value;
            }
        }


        #endregion

        /// <summary>
        /// <see cref="ISelectedItems.SelectedItems"/>
        /// </summary>
        Calculation.Database.DBObjectList ISelectedItems.SelectedItems
        {
            // Gives ISelectedItems callers the designer's current selection.
            get { return Selected; }
        }

        public IxsafenDesignerView designer;
        private Calculation.Database.BaseChapter chapter;
        private Calculation.Database.Row row;
        private bool showCachedCard = false;
        private CollapsibleSplitter collapsibleSplitter1;
        private IxsafenPropertyGrid pgLinkProps;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the child controls, then, at run time only, registers the commands whose names
        /// Execute and Status switch on.
        /// </summary>
        public IxsafenDataDesignerView()
        {
            InitializeComponent();

            // DesignMode is usually still false inside a constructor, because the control has not
            // yet been sited, so this branch normally runs in the designer as well.
            if (!DesignMode)
            {
                // Clears the WinForms ContextMenuStrip; the popup menu is attached through the bar
                // manager in InitializeComponent instead.
                this.ContextMenuStrip = null;
                AddCommand("Add", "Добавить", ImageLoader.LoadImage("addd16.png"), true, false, true);
                AddCommand("AddLink", "Добавить связь", ImageLoader.LoadImage("addd16.png"), true, false, true);
                AddCommand("Remove", "Удалить", ImageLoader.LoadImage("remove16.png"), true, false, false);

                // Registered like the other commands; its hot key is set on the returned command.
                Command cSelectAll = AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true, false, false);
                // выделить все
                cSelectAll.HotKey = Keys.A | Keys.Control;

                // Command states are refreshed before the status strip is populated and before the
                // first document exists.
                UpdateStatus();
                // Adds three status items with empty captions. SetStatus looks items up by Name,
                // so these are reused only if their names match.
                statusStrip.AddItem(new IxsafenToolStripItem(""));
                statusStrip.AddItem(new IxsafenToolStripItem(""));
                statusStrip.AddItem(new IxsafenToolStripItem(""));
                // Gives the designer an empty document until a Row is assigned and its own
                // document replaces this one.
                designer.Document = new DesignerDocument();
            }
        }

        /// <summary>
        /// Updates a status item by name, or creates it if none exists. If several items share the
        /// name, the last one found wins. All four values are then written, so repeated calls with
        /// the same name change one item in place rather than adding items.
        /// </summary>
        public void SetStatus(string name, string text, Image image, object item)
        {
            IxsafenToolStripItem statusItem = null;
            foreach (BarItemLink link in statusStrip.ItemLinks)
            {
                if (link.Item.Name == name)
                {
                    statusItem = link.Item as IxsafenToolStripItem;
                }
            }

            if (statusItem == null)
            {
                statusItem = new IxsafenToolStripItem(text, item);
                statusStrip.AddItem(statusItem);
            }

            statusItem.Glyph = image;
            statusItem.Caption = text;
            statusItem.Name = name;
            statusItem.Item = item;
        }


        /// <summary>
        /// Runs dialogs in a loop until the user finishes and collects the new links. Only after
        /// the loop are they added to the displayed row and reported. A dialog result of Retry
        /// keeps the loop going so another entry can be added; OK or any other result ends it.
        /// newObj creates a new object, newVersion creates a version of a picked row, fromCommon
        /// picks from the common part, and no flag picks existing rows.
        /// </summary>
        public List<BaseLink> AddLink(bool newObj, bool newVersion, bool fromCommon	, Calculation.Database.BaseChapter chapter = null)
        {
            List<BaseLink> links = new List<BaseLink>();
            Calculation.Database.ChapterElement ch = this.Chapter as ChapterElement;
            // Works only when the view's chapter is a ChapterElement; otherwise it returns an
            // empty list without raising any event.
            if (ch == null) return links;
            Calculation.Database.Row r = this.Row;
            bool act = true;
            while (act)
            {
                // Fresh arguments for each pass, so Cancel or Handled set by a handler in one pass
                // does not carry into the next.
                LinkDataControlEventArgs e = new LinkDataControlEventArgs(null);
                // create a new link
                e.CreateNew = newObj;
                OnBeforeLinkAdded(e);
                if (e.Cancel)
                    return links;
                if (!e.Handled)
                {
                    if (newObj || newVersion)
                    {
                        Calculation.Database.ObjectBase o = null;
                        if (newObj)
                        {
                            BaseChapter realCh = ch;
                            // A Simple chapter cannot create objects itself, so the user picks a
                            // concrete chapter. Cancelling leaves o null, which ends the loop.
                            if (ch.ChapterType == ChapterType.Simple)
                            {
                                realCh = Dialogs.ChapterSelectorDlg.Execute(ch, false);
                            }
                            if (realCh != null)
                            {
                                o = realCh.CreateObject();
                                if (realCh is Chapter)
                                {
                                    ChapterElement chel = (realCh as Chapter).ChapterElement;
                                    if (chel != null)
                                    {
                                        // A configured creation script takes precedence. Only
                                        // without one is the creation property used to make the
                                        // user pick a value for the new row.
                                        if (chel.Options.CreationObjectScript != string.Empty)
                                        {
                                            chel.ExecuteScriptMethod(chel.Options.CreationObjectScript, new object[] { o });
                                        }
                                        else
                                        {
                                            // The property name must be set and must name an
                                            // existing property that has a PropertyChapter to
                                            // select from.
                                            if (chel.Options.CreeationObjectProperty != string.Empty &&
                                                chel.Properties[chel.Options.CreeationObjectProperty] != null &&
                                                chel.Properties[chel.Options.CreeationObjectProperty].PropertyChapter != null)
                                            {
                                                ObjectBase ob = API.SelectObject(chel.Properties[chel.Options.CreeationObjectProperty].PropertyChapter, false, "");
                                                if (ob == null)
                                                {
                                                    // Leaves the while loop completely, so links from
                                                    // earlier passes are still attached below and this
                                                    // pass's object is dropped.
                                                    break;
                                                }
                                                else (o as Row)[chel.Options.CreeationObjectProperty] = ob;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When both flags are set, the version chosen here replaces the object
                        // created above. This branch always ends the loop after one pass.
                        if (newVersion)
                        {
                            // Single selection without an add button. A version is made only when
                            // the first picked row is an ObjectBase; otherwise o stays as it was.
                            LinkDialog dg = new LinkDialog(ch, IxsafenDateTime.MaxTime);
                            dg.ShowAdd = false;
                            dg.MultiSelect = false;
                            if (dg.ShowDialog() == DialogResult.OK)
                            {
                                if (dg.SelectedRows.Count > 0 && (dg.SelectedRows[0] is ObjectBase))
                                    o = (dg.SelectedRows[0] as ObjectBase).CreateVersion();
                            }
                            dg.Dispose();
                            act = false;
                        }
                        if (o != null)
                        {
                            if (SetNewAsChild)
                            {
                                // A top-level row (ParentObjId 0) becomes the parent only if its
                                // chapter element lists the new object's chapter type among its
                                // child-row chapters. Otherwise the new object shares the row's
                                // own parent.
                                if (r.ParentObjId == 0)
                                {
                                    if (r.ChapterElement.ChildRowsChapters.FindByType(o.Chapter.IChapter.Type) != null)
                                        o.ParentObject = r;
                                }
                                else o.ParentObjId = r.ParentObjId;
                                // A negative parent id leads to SetCheckOut on the new object.
                                if (o.ParentObjId < 0) o.SetCheckOut();
                            }
                            // Without the create dialog the result is treated as OK, so the link
                            // is made and the loop ends.
                            DialogResult res = DialogResult.OK;
                            if (ShowCreateDialog)
                            {
                                using (Calculation.Controls.Dialogs.RowDialog dlg = new RowDialog(o))
                                {
                                    res = dlg.ShowDialog(this);
                                }
                            }
                            if (res == System.Windows.Forms.DialogResult.OK || res == DialogResult.Retry)
                            {
                                if (res == System.Windows.Forms.DialogResult.OK) act = false;
                                // The link is only created here; it is added to the row in the
                                // loop after the while.
                                BaseLink newLink = (r).CreateLink(typeof(Link), o);
                                links.Add(newLink);
                            }
                            else act = false;
                        }
                        else act = false;
                    }
                    else
                    {
                        if (fromCommon)
                        {
                            // Looks up the chapter with the same key in the common part; if there
                            // is none, the loop ends at once.
                            Calculation.Database.Chapter chCommon = Part.CommonPart.FindChapter(ch.KeyChapter) as Chapter;
                            if (chCommon != null)
                            {
                                LinkDialog dg = new LinkDialog(chCommon, IxsafenDateTime.MaxTime);
                                dg.MultiSelect = false;
                                DialogResult res = dg.ShowDialog(this);
                                if (res == System.Windows.Forms.DialogResult.OK || res == DialogResult.Retry)
                                {
                                    if (dg.SelectedRows.Count > 0)
                                    {
                                        Row mainRow = dg.SelectedRows[0] as Row;
                                        // Maps the picked common row to its product row in this
                                        // chapter. If none exists, a subordinate chapter is tried;
                                        // a row is created there, given the picked row as
                                        // MainProduct, filled from it and then created.
                                        Row or = MainProductHelper.GetForMainProduct(mainRow, ch);
                                        if (or == null)
                                        {
                                            // проверяем, может, подчиненная глава
                                            Chapter mainCh = MainProductHelper.GetChapterForMainProduct(mainRow.Chapter, ch);
                                            if (mainCh != null)
                                            {
                                                or = mainCh.CreateObject() as Row;
                                                or.MainProduct = mainRow;
                                                MainProductHelper.SetFromMainProduct(or);
                                                or.Create();
                                            }
                                        }
                                        if (or != null)
                                        {
                                            // Sets the designer to place a node for the row
                                            // instead of creating a link, so this branch adds
                                            // nothing to the returned list.
                                            Action_AddElement(or);
                                        }
                                    }
                                    if (res == System.Windows.Forms.DialogResult.OK) act = false;
                                }
                                else act = false;
                                dg.Dispose();
                            }
                            else act = false;
                        }
                        else
                        {
                            LinkDialog dg = new LinkDialog(ch, IxsafenDateTime.MaxTime);
                            dg.MultiSelect = false;
                            DialogResult res = dg.ShowDialog(this);
                            if (res == System.Windows.Forms.DialogResult.OK || res == DialogResult.Retry)
                            {
                                // Each picked row sets the designer to place a node; as in the
                                // common branch, no link is added to the list here.
                                for (int i = 0; i < dg.SelectedRows.Count; i++)
                                {
                                    Row o = (Row)dg.SelectedRows[i];
                                    Action_AddElement(o);
                                }
                                if (res == System.Windows.Forms.DialogResult.OK) act = false;
                            }
                            else act = false;
                            dg.Dispose();
                        }
                    }
                }
                else
                {
                    // A handler that set Handled may supply a ready link, which is attached like
                    // the others; in every case the loop ends.
                    if (e.Link != null)
                    {
                        links.Add(e.Link);
                    }
                    act = false;
                }
            }
            // Adds each collected link to the displayed row and reports it with the same CreateNew
            // flag that was used in the Before event.
            foreach (Link lnk in links)
            {
                r.AddLink(lnk);
                LinkDataControlEventArgs ev = new LinkDataControlEventArgs(lnk);
                ev.CreateNew = newObj;
                OnAfterLinkAdded(ev);
            }
            // Command states are refreshed only when at least one link was added.
            if (links.Count > 0)
            {
                UpdateStatus();
            }
            return links;
        }

        /// <summary>
        /// Removes the given links, or the designer's selection when rows is null. Links that
        /// report CanDelete false are skipped without any event.
        /// </summary>
        public void RemoveLinks(Calculation.Database.LinkList rows)
        {
            LinkList sel = designer.Selected;
            if (rows != null)
            {
                sel = rows;
            }
            foreach (Link link in sel)
            {
                if (!link.CanDelete())
                    continue;
                LinkDataControlEventArgs e = new LinkDataControlEventArgs(link);
                OnBeforeLinkRemoved(e);
                if (!e.Cancel)
                {
                    // A link of the displayed row first records its child as deleted on the row
                    // and is then removed from the row. A link owned by another row is removed
                    // from that owner only if the owner exists and is not itself deleted.
                    if (link.Row == row)
                    {
                        row.AddDeleted(link.ChildRow);
                        row.RemoveLink(link);
                    }
                    else
                        if (link.Row != null && !link.Row.Deleted) (link.Row as Row).RemoveLink(link);
                    OnAfterLinkRemoved(new LinkDataControlEventArgs(link));
                }
            }
            // The diagram elements removed are always the designer's current selection, whatever
            // list was passed in or which links were cancelled.
            designer.Document.DeleteSelectedElements();
            designer.OnChanged();
        }

        /// <summary>
        /// Delegates to the designer document and then signals a change so the designer updates.
        /// </summary>
        public void AddConnection()
        {
            (designer.Document as DesignerDocument).AddConnection();
            designer.OnChanged();
        }

        /// <summary>
        /// Sets the document to add a LinkNode element for the given row; the node is created by
        /// the designer document, not here.
        /// </summary>
        private void Action_AddElement(Calculation.Database.Row rAdd)
        {
            Type t = typeof(Alneza.DiagramNet.LinkNode);
            this.designer.Document.Action = DesignerAction.AddElement;
            (designer.Document as DesignerDocument).RowForAdd = rAdd;
            designer.Document.ElementType = t;
        }

        /// <summary>
        /// Keeps the property grid on the designer's selected object and refreshes command states,
        /// since Add and Remove depend on the selection.
        /// </summary>
        private void designer_ElementSelection(object sender, EventArgs e)
        {
            pgLinkProps.SelectedObject = SelectedObject;
            UpdateStatus();
        }

        private void pgLinkProps_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // bar is cleared after the components are disposed, so any later ShowToolbar
            // assignment would fail.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            bar = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls and their docking. The designer fills the space left over by
        /// the right-docked property grid and splitter, and the splitter collapses the grid. The
        /// child-index calls put the fill-docked designer at index 0, so it is laid out last and
        /// takes only the space that remains. The designer's ElementSelection event is wired to
        /// keep the grid in sync.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.pgLinkProps = new Calculation.Controls.IxsafenPropertyGrid();
            this.designer = new Alneza.DiagramNet.IxsafenDesignerView();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.designer)).BeginInit();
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
            this.pgLinkProps.Renderer = toolStripSystemRenderer1;
            this.pgLinkProps.Size = new System.Drawing.Size(271, 292);
            this.pgLinkProps.SpliterSet = true;
            this.pgLinkProps.TabIndex = 10;
            this.pgLinkProps.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgLinkProps_PropertyValueChanged);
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
            // designer
            // 
            this.designer.AutoScroll = true;
            this.designer.BackColor = System.Drawing.SystemColors.Window;
            this.designer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designer.Location = new System.Drawing.Point(0, 58);
            this.designer.Name = "designer";
            this.designer.Size = new System.Drawing.Size(365, 292);
            this.designer.TabIndex = 0;
            this.designer.ElementSelection += new Alneza.DiagramNet.ElementSelectionEventHandler(this.designer_ElementSelection);
            // 
            // IxsafenDataDesignerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.designer);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.pgLinkProps);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "IxsafenDataGridView";
            this.Size = new System.Drawing.Size(644, 350);
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.pgLinkProps, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter1, 0);
            this.Controls.SetChildIndex(this.designer, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.designer)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
