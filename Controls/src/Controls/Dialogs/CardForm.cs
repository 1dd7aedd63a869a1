/*
 * Shows one database object in a card window and offers a "Tools" toolbar for check-out and
 * check-in, locking, deletion, editing, document commit and rollback, plus drop-down menus of
 * reports, documents and custom actions. The constructor registers every command with this form as
 * its handler. The base form then calls Status to set each command's Enabled and Visible state and
 * calls Execute when a command is invoked. Most Execute branches call DatabaseHelper.Connector,
 * run DoAfterObjectChanges, put the returned or reloaded object back through CurrentObject, and
 * call UpdateStatus so the toolbar follows the new object state. Assigning CurrentObject or
 * CurrentObjects passes the object to the embedded Card, tags it with this form and rebuilds the
 * header; OnClosed clears that tag again, and FormStorage loads form state at construction and
 * saves it on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Editors;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using static Calculation.Database.API;
using Service;

namespace Calculation.Controls.Dialogs
{
    public partial class CardForm : BaseForm, ICardForm
    {
        private FormUserControl c1;

        /// <summary>
        /// Builds the designer layout first, because the commands below are placed on a toolbar of
        /// the already initialised form. The value returned by each AddCommand call is not used
        /// afterwards; the commands are reached later by name through Execute and Status.
        /// </summary>
        public CardForm()
        {
            InitializeComponent();

            // The inherited main menu is hidden, so the toolbar created next is the only command
            // surface of the card.
            mainMenu.Visible = false;

            Bar ToolsBar = AddToolStrip("Tools", "Инструменты", new Point(0, 0));

            Command cmd = null;
            cmd = AddCommand("App_CheckOut", "Взять на изменение", ImageLoader.LoadImage("CheckOut.png"), false, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_CheckIn", "Сдать изменения", ImageLoader.LoadImage("CheckIn.png"), false, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("RemoveElement", "Удалить", ImageLoader.LoadImage("remove.png"), true, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("Refresh.png"), true, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_UndoCheckOut", "Отменить изменения", ImageLoader.LoadImage("UndoCheckOut.png"), false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("MainContent_Edit", "Редактировать", ImageLoader.LoadImage("EditObjectBase.png"), true, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_Lock", "Заблокировать", ImageLoader.LoadImage("LockObject.png"), true, false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_Unlock", "Разблокировать", ImageLoader.LoadImage("UnlockObject.png"), false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_Commit", "Применить документ", ImageLoader.LoadImage("document_out.png"), false, null, false, null, true, ToolsBar, this);
            cmd = AddCommand("App_Rollback", "Отменить документ", ImageLoader.LoadImage("document_error.png"), false, null, false, null, true, ToolsBar, this);

            // The three drop-down commands are registered with typeof(BarSubItem). Status casts
            // GetToolBarButton() to BarSubItem and refills it on every call, and that cast relies
            // on this registration type.
            cmd = AddCommand("App_CreateReport", "Создать отчет", ImageLoader.LoadImage("CreateReport.png"), false, false, null, null, false, null, null, true, null, typeof(BarSubItem),
                ToolsBar, this);
            cmd = AddCommand("App_CreateDocument", "Создать документ", ImageLoader.LoadImage("CreateDocument.png"), false, false, null, null, false, null, null, true, null, typeof(BarSubItem),
                ToolsBar, this);

            cmd = AddCommand("App_CustomAction", "Выполнить", ImageLoader.LoadImage("actions.png"), false, false, null, null, false, null, null, true, null, typeof(BarSubItem), ToolsBar, this);
            cmd = AddCommand("MainContent_History", "История изменений", ImageLoader.LoadImage("History.png"), false, null, false, null, true, ToolsBar, this);
            // Runs after the layout and toolbar exist, so the state it restores applies to the
            // finished form.
            FormStorage.Load(this);
        }

        /// <summary>
        /// Resizes the window so the form control of the first card view gets at least its
        /// MinimumDialogSize, clamped to no less than 500 by 300, plus a 40-pixel margin in each
        /// direction. Example with the designer sizes: window 848x495, form control 844x415 and a
        /// minimum of 600x200 clamp to 600x300, giving 848+(600-844)+40 = 644 wide and
        /// 495+(300-415)+40 = 420 high. The window can shrink as well as grow. When view 0 is not a
        /// FormCardView, the size is left unchanged.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            FormCardView fcv = Card.GetView(0) as FormCardView;
            if (fcv != null && fcv.FormControl != null)
            {
                Size sz = fcv.FormControl.MinimumDialogSize;
                if (sz.Width < 500)
                    sz.Width = 500;
                if (sz.Height < 300)
                    sz.Height = 300;
                // The size is set before base.OnLoad, so it is already in place when the Load
                // event handlers run.
                this.Size = new Size(Size.Width + (sz.Width - fcv.FormControl.Size.Width) + 40, Size.Height + (sz.Height - fcv.FormControl.Size.Height) + 40);

            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Called after each server operation in Execute. LockMessages is switched on and then
        /// always back off through the finally block. When setChanged is true, the card is told it
        /// changed through Card.OnChanged. When it is false, the current view's changed flag is
        /// cleared, so the freshly loaded object is not treated as unsaved. Every call in this file
        /// passes false.
        /// </summary>
        public void DoAfterObjectChanges(ObjectAction action, bool setChanged)
        {
            Card.LockMessages = true;
            try
            {
            }
            finally
            {
                Card.LockMessages = false;
            }
            if (setChanged)
                Card.OnChanged();
            else
                Card.GetCurrentView().changed = false;
        }

        /// <summary>
        /// Dispatches on the command name. Names handled here return true, and any other name goes
        /// to base.Execute. cobj is null when CurrentObject is not an ObjectBase.
        /// </summary>
        public override bool Execute(ICommand sender)
        {
            string cmd = sender.CommandName;
            ObjectBase cobj = CurrentObject as ObjectBase;
            CancelEventArgs e;
            switch (cmd)
            {

                case "MainContent_History":
                    break;
                // Card.OnSave lets the card write pending edits and veto the step through Cancel.
                // Only when it is not cancelled is the object checked in and replaced by the
                // object the connector returns. UpdateStatus runs in both cases, so the toolbar is
                // refreshed even after a veto.
                case "App_CheckIn":
                    e = new CancelEventArgs();
                    Card.OnSave(e);
                    if (!e.Cancel)
                    {
                        cobj = DatabaseHelper.Connector.CheckIn(cobj, true);
                        DoAfterObjectChanges(ObjectAction.Save, false);
                        CurrentObject = cobj;
                    }
                    UpdateStatus();
                    break;
                case "App_UndoCheckOut":
                    // Unlike check-in, no OnSave step runs here. The object returned by
                    // UndoCheckOut replaces the current one directly.
                    cobj = DatabaseHelper.Connector.UndoCheckOut(cobj);
                    DoAfterObjectChanges(ObjectAction.Undo, false);
                    CurrentObject = cobj;
                    UpdateStatus();
                    break;
                case "App_CheckOut":
                    cobj = DatabaseHelper.Connector.CheckOut(cobj);
                    DoAfterObjectChanges(ObjectAction.Get, false);
                    CurrentObject = cobj;
                    UpdateStatus();
                    break;
                case "RemoveElement":
                    // Close goes through OnClosing, which calls Card.OnSave. The card can
                    // therefore still cancel the close after the object has been deleted.
                    DatabaseHelper.Connector.DeleteObject(cobj);
                    Close();
                    break;
                case "App_Lock":
                    // LockRow returns no object, so the object is loaded again by Id and Chapter
                    // to pick up its new lock state. If the loaded object is not an ObjectBase,
                    // the "as" cast yields null for CurrentObject.
                    DatabaseHelper.Connector.LockRow(cobj);
                    DoAfterObjectChanges(ObjectAction.None, false);
                    cobj = DatabaseHelper.Connector.LoadObject(cobj.Id, typeof(ObjectBase), true, cobj.Chapter) as ObjectBase;
                    CurrentObject = cobj;
                    UpdateStatus();
                    break;
                case "App_Unlock":
                    DatabaseHelper.Connector.UnLockRow(cobj);
                    DoAfterObjectChanges(ObjectAction.None, false);
                    cobj = DatabaseHelper.Connector.LoadObject(cobj.Id, typeof(ObjectBase), true, cobj.Chapter) as ObjectBase;
                    CurrentObject = cobj;
                    UpdateStatus();
                    break;
                case "MainContent_Edit":
                    // Status enables this command only when an editor exists for the object's
                    // runtime type and can edit it, so this branch expects a non-null editor.
                    EditorBase editor = EditorHelper.Instance.GetEditor(CurrentObject.GetType(), CurrentObject);
                    editor.Edit(CurrentObject);
                    UpdateStatus();

                    break;
                case "App_Commit":
                    // The wait form is hidden in the finally block, so it closes even when saving,
                    // committing or reloading throws.
                    Wait.ShowWaitForm();
                    try
                    {
                        e = new CancelEventArgs();
                        Card.OnSave(e);
                        if (!e.Cancel)
                        {
                            // Commits the object as a Row and then reloads it, so fields changed
                            // by the commit are shown. Refresh then repaints the form with the
                            // reloaded object.
                            Documents.Commit(cobj as Row, false);
                            DoAfterObjectChanges(ObjectAction.None, false);
                            cobj = DatabaseHelper.Connector.LoadObject(cobj.Id, typeof(ObjectBase), true, cobj.Chapter) as ObjectBase;
                            CurrentObject = cobj;
                            Refresh();
                        }
                        UpdateStatus();
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    break;
                // Follows the same steps as App_Commit: save with a possible veto, then the
                // document operation, reload and repaint. The only difference is the call to
                // Documents.Rollback.
                case "App_Rollback":
                    Wait.ShowWaitForm();
                    try
                    {
                        e = new CancelEventArgs();
                        Card.OnSave(e);
                        if (!e.Cancel)
                        {
                            Documents.Rollback(cobj as Row);
                            DoAfterObjectChanges(ObjectAction.None, false);
                            cobj = DatabaseHelper.Connector.LoadObject(cobj.Id, typeof(ObjectBase), true, cobj.Chapter) as ObjectBase;
                            CurrentObject = cobj;
                            Refresh();
                        }
                        UpdateStatus();
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                    }
                    break;
                default:
                    return base.Execute(sender);
            }

            return true;
        }


        /// <summary>
        /// Sets Enabled and Visible for one command. Cases that return true skip base.Status. Cases
        /// that break, and all unknown names, continue to base.Status at the end, which then has
        /// the final say.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            string cmd = sender.CommandName;
            bool enabled = false;
            bool visible = false;

            // With more than one object in the card, every command routed through here is hidden
            // and disabled, including those only base.Status knows.
            if (Card.CurrentObjects != null && Card.CurrentObjects.Count > 1)
            {
                sender.Enabled = false;
                sender.Visible = false;
                return true;
            }
            switch (cmd)
            {
                case "MainContent_History":

                    visible = true;
                    enabled = true;
                    sender.Enabled = enabled;
                    sender.Visible = visible;
                    return true;

                // Visible only when the object's chapter is a ChapterElement with a CommitScript
                // other than string.Empty and an "ItemApplied" property. Enabled additionally
                // needs Permission.Commit and a UserId equal to the current user or 0. Example: an
                // object checked out by another user shows the button, but greyed out.
                case "App_Commit":
                    enabled = (CurrentObject as ObjectBase) != null;
                    if (enabled)
                    {
                        BaseChapter ichapter = (CurrentObject as ObjectBase).Chapter;
                        enabled &= ichapter != null && ichapter.IChapter is ChapterElement && (ichapter.IChapter as ChapterElement).CommitScript != string.Empty && (ichapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
                        visible = ichapter != null && ichapter.IChapter is ChapterElement && (ichapter.IChapter as ChapterElement).CommitScript != string.Empty && (ichapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
                        if (enabled)
                        {
                            ObjectBase cobj = CurrentObject as ObjectBase;
                            bool val = Convert.ToBoolean((cobj as Row)["ItemApplied"]);
                            enabled = cobj.Permission.Commit && (cobj.UserId == DatabaseHelper.Connector.CurrentUser.Id || cobj.UserId == 0);

                        }
                    }
                    sender.Enabled = enabled;
                    sender.Visible = visible;
                    return true;
                // Uses exactly the same test as App_Commit, including Permission.Commit, so the
                // two buttons are always shown and enabled together.
                case "App_Rollback":
                    enabled = (CurrentObject as ObjectBase) != null;
                    if (enabled)
                    {
                        BaseChapter ichapter = (CurrentObject as ObjectBase).Chapter;
                        enabled &= ichapter != null && ichapter.IChapter is ChapterElement && (ichapter.IChapter as ChapterElement).CommitScript != string.Empty && (ichapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
                        visible = ichapter != null && ichapter.IChapter is ChapterElement && (ichapter.IChapter as ChapterElement).CommitScript != string.Empty && (ichapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
                        if (enabled)
                        {
                            ObjectBase cobj = CurrentObject as ObjectBase;
                            bool val = Convert.ToBoolean((cobj as Row)["ItemApplied"]);
                            enabled = cobj.Permission.Commit && (cobj.UserId == DatabaseHelper.Connector.CurrentUser.Id || cobj.UserId == 0);
                        }
                    }
                    sender.Enabled = enabled;
                    sender.Visible = visible;
                    return true;
                // Always visible. Enabled only when the object allows deletion and the user has
                // Delete permission.
                case "RemoveElement":
                    enabled = true;
                    enabled = (CurrentObject.CanDelete())
                    && (CurrentObject as ObjectBase).Permission.Delete;
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    return true;
                // Enabled only when the current user holds the object checked out and its
                // ParentObjId is 0.
                case "App_CheckIn":
                    enabled = (CurrentObject.UserId == DatabaseHelper.Connector.CurrentUser.Id)
                    && (CurrentObject as ObjectBase).ParentObjId == 0;
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    return true;
                // From here on, the cases break instead of returning, so base.Status runs after
                // the state is set here.
                case "App_CheckOut":
                    enabled = true;
                    enabled = (CurrentObject.CanCheckOut())
                    && (CurrentObject as ObjectBase).ParentObjId == 0
                    && (CurrentObject as ObjectBase).Permission.Edit;
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    break;
                case "App_UndoCheckOut":
                    enabled = true;
                    enabled = (CurrentObject.UserId == DatabaseHelper.Connector.CurrentUser.Id)
                    && (CurrentObject as ObjectBase).ParentObjId == 0
                    && (CurrentObject as ObjectBase).Permission.Edit;
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    break;
                // Needs an object nobody has checked out (UserId 0), with ParentObjId 0, not yet
                // locked, and with both Locking and Edit permission. App_Unlock uses the same test
                // except that Locked must be non-zero, so at most one of the two buttons is
                // enabled at a time.
                case "App_Lock":
                    ObjectBase obj = CurrentObject as ObjectBase;
                    enabled = (obj != null && CurrentObject.UserId == 0 && obj.ParentObjId == 0
                    && obj.Locked == 0
                    && obj.Permission.Locking
                    && obj.Permission.Edit);
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    break;
                case "App_Unlock":
                    obj = CurrentObject as ObjectBase;
                    enabled = (obj != null && obj.UserId == 0
                    && obj.ParentObjId == 0
                    && obj.Locked != 0
                    && obj.Permission.Locking
                    && obj.Permission.Edit);
                    sender.Enabled = enabled;
                    sender.Visible = true;
                    break;
                // Looks up an editor on every status refresh. The command is enabled only when an
                // editor exists and its CanEdit accepts the current object.
                case "MainContent_Edit":
                    enabled = true;
                    if (enabled)
                    {

                        EditorBase editor = EditorHelper.Instance.GetEditor(CurrentObject.GetType(), CurrentObject);
                        enabled &= editor != null && editor.CanEdit(CurrentObject);

                    }

                    sender.Enabled = enabled;
                    sender.Visible = true;
                    break;
                // Rebuilds the report drop-down on every status pass from a one-element list
                // holding the current object. The menu is visible only when that row's
                // ChapterElement lists at least one report name.
                case "App_CreateReport":
                    ObjectBaseList objlist = new ObjectBaseList(CurrentObject as ObjectBase);
                    ChapterElement ch = null;
                    if (objlist[0] is Row)
                        ch = (objlist[0] as Row).ChapterElement;
                    sender.Visible = ch != null && ch.AllReportNames != null && ch.AllReportNames.Length > 0;
                    sender.Enabled = objlist.Count > 0;
                    BarSubItem reportitems = (sender as Command).GetToolBarButton() as BarSubItem;
                    reportitems.BeginUpdate();
                    // удалить предыдущие команды
                    foreach (BarItemLink link in reportitems.ItemLinks)
                    {
                        if (link.Item != null)
                            link.Item.ItemClick -= new ItemClickEventHandler(reportitem_ItemClick);
                    }
                    reportitems.ItemLinks.Clear();
                    reportitems.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                    // The caption is moved into the hint and then cleared, so the button shows
                    // only its glyph. On the first pass "Создать отчет" becomes the hint. On later
                    // passes the caption is already empty, so the hint is kept.
                    if (reportitems.Caption != string.Empty)
                        reportitems.Hint = reportitems.Caption;
                    reportitems.Caption = "";
                    // A true Visible guarantees that ch and its report names are non-null. Names
                    // whose parsed ReportNameStruct has a null Caption get no menu item. Each item
                    // keeps its struct in Tag for reportitem_ItemClick.
                    if (sender.Visible)
                        foreach (string name in ch.AllReportNames)
                        {
                            ReportNameStruct reportitem = ReportNameStruct.Create(name);
                            if (reportitem.Caption != null)
                            {
                                BarButtonItem btnitem = new BarButtonItem();
                                btnitem.Caption = reportitem.Caption;
                                btnitem.Tag = reportitem;
                                btnitem.Glyph = Part.ActivePart.FindChapter(GuidHelper.DocTemplates).Image as Image;
                                btnitem.ItemClick += new ItemClickEventHandler(reportitem_ItemClick);
                                reportitems.AddItem(btnitem);
                            }
                        }
                    reportitems.EndUpdate();
                    break;
                // GetActions receives ch even when the object is not a Row and ch is null. Each
                // returned action is then filtered through CanExecute, so the menu can be visible
                // but hold no items when no action accepts the object.
                case "App_CustomAction":
                    objlist = new ObjectBaseList(CurrentObject as ObjectBase);
                    ch = null;
                    if (objlist[0] is Row)
                        ch = (objlist[0] as Row).ChapterElement;
                    List<ICustomAction> acts = CustomActionsManager.GetActions(ch);
                    sender.Visible = ch != null && acts.Count > 0;
                    sender.Enabled = objlist.Count > 0;
                    reportitems = (sender as Command).GetToolBarButton() as BarSubItem;
                    reportitems.BeginUpdate();
                    // удалить предыдущие команды
                    foreach (BarItemLink link in reportitems.ItemLinks)
                    {
                        if (link.Item != null)
                            link.Item.ItemClick -= new ItemClickEventHandler(customActionitem_ItemClick);
                    }
                    reportitems.ItemLinks.Clear();
                    reportitems.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                    if (reportitems.Caption != string.Empty)
                        reportitems.Hint = reportitems.Caption;
                    reportitems.Caption = "";
                    if (sender.Visible)
                    {
                        foreach (ICustomAction act in acts)
                        {
                            if (act.CanExecute(new ObjectBaseList(CurrentObject as ObjectBase)))
                            {
                                BarButtonItem btnItem = new BarButtonItem();
                                btnItem.Caption = act.Caption;
                                btnItem.Tag = act;
                                btnItem.Glyph = ImageLoader.LoadImage("actions16.png");
                                btnItem.ItemClick += new ItemClickEventHandler(customActionitem_ItemClick);
                                reportitems.AddItem(btnItem);
                            }
                        }
                    }
                    reportitems.EndUpdate();
                    break;
                // The menu is visible only when the chapter element lists document names.
                case "App_CreateDocument":
                    objlist = new ObjectBaseList(CurrentObject as ObjectBase);
                    ch = null;
                    if (objlist[0] is Row)
                        ch = (objlist[0] as Row).ChapterElement;
                    // Keeps ch only when every item in the list is a Row with the same
                    // ChapterElement. The first non-Row item or a differing chapter sets it to
                    // null.
                    if (ch == null && objlist.Count > 0)
                    {
                        if (objlist[0] is Row)
                            ch = (objlist[0] as Row).ChapterElement;
                        foreach (DBObject dobj in objlist)
                        {
                            if (dobj is Row)
                            {
                                if (((ch != (dobj as Row).ChapterElement)))
                                {
                                    ch = null;
                                    break;
                                }

                            }
                            else
                            {
                                ch = null;
                                break;
                            }
                        }
                    }
                    sender.Visible = ch != null && ch.DocumentNames != null && ch.DocumentNames.Length > 0;
                    sender.Enabled = objlist.Count > 0;
                    reportitems = (sender as Command).GetToolBarButton() as BarSubItem;
                    reportitems.BeginUpdate();
                    // удалить предыдущие команды
                    foreach (BarItemLink link in reportitems.ItemLinks)
                    {
                        if (link.Item != null)
                            link.Item.ItemClick -= new ItemClickEventHandler(documentitem_ItemClick);
                    }
                    reportitems.ItemLinks.Clear();
                    reportitems.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
                    if (reportitems.Caption != string.Empty)
                        reportitems.Hint = reportitems.Caption;
                    reportitems.Caption = "";
                    // Each document name is resolved with FindChapter, and names that do not
                    // resolve to a ChapterElement are skipped. The item's Tag holds the template
                    // ChapterElement, which documentitem_ItemClick passes on.
                    if (sender.Visible)
                        foreach (string name in ch.DocumentNames)
                        {
                            ChapterElement doc = Part.ActivePart.FindChapter(name) as ChapterElement;
                            if (doc != null)
                            {
                                BarButtonItem btnitem = new BarButtonItem();
                                btnitem.Caption = doc.Caption;
                                btnitem.Tag = doc;
                                btnitem.Glyph = Part.ActivePart.FindChapter(GuidHelper.DocTemplates).Image as Image;
                                btnitem.ItemClick += new ItemClickEventHandler(documentitem_ItemClick);
                                reportitems.AddItem(btnitem);
                            }
                        }
                    reportitems.EndUpdate();
                    break;
                default:
                    break;
            }
            return base.Status(sender);
        }

        /// <summary>
        /// Creates a document from the clicked template, taken from Tag, for the current row,
        /// through that row's own ChapterElement. Nothing happens when the row has no chapter
        /// element.
        /// </summary>
        private void documentitem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChapterElement chel = (CurrentObject as Row).ChapterElement;
            if (chel != null)
            {
                ObjectBaseList objlist = new ObjectBaseList((CurrentObject as Row));
                chel.CreateDocument(e.Item.Tag as ChapterElement, objlist);

            }
        }

        /// <summary>
        /// Runs the custom action stored in the clicked item's Tag against a one-element list
        /// holding the current row.
        /// </summary>
        private void customActionitem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChapterElement chel = (CurrentObject as Row).ChapterElement;
            if (chel != null)
            {
                ObjectBaseList objlist = new ObjectBaseList((CurrentObject as Row));
                CustomActionsManager.Execute(e.Item.Tag as ICustomAction, objlist);
            }
        }

        /// <summary>
        /// Builds the report described by the ReportNameStruct in the clicked item's Tag, through
        /// the current row's ChapterElement.
        /// </summary>
        private void reportitem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChapterElement chel = (CurrentObject as Row).ChapterElement;
            if (chel != null)
            {
                ObjectBaseList objlist = new ObjectBaseList((CurrentObject as Row));
                chel.CreateReport(e.Item.Tag as ReportNameStruct, objlist);
            }

        }

        public DialogResult ShowDialog()
        {
            return base.ShowDialog();
        }

        /// <summary>
        /// In every factory in this file, UseCachedObject is set before CurrentObject, so the Card
        /// already carries the flag when it receives the object. The finally block disposes the
        /// form whether the dialog returns normally or throws.
        /// </summary>
        public static DialogResult ShowDialog(DBObject currentObject, bool useCachedObject)
        {
            CardForm card;
            card = new CardForm();
            card.UseCachedObject = useCachedObject;
            card.CurrentObject = currentObject;

            try
            {
                return card.ShowDialog();
            }
            finally
            {
                card.Dispose();
            }
        }

        /// <summary>
        /// Passes straight through to the embedded Card; the form keeps no flag of its own.
        /// </summary>
        public bool UseCachedObject
        {
            get { return Card.UseCachedObject; }
            set { Card.UseCachedObject = value; }
        }

        public static void Execute(Calculation.Database.DBObject obj, bool useCached = false)
        {
            CardForm card = new CardForm();
            card.UseCachedObject = useCached;
            card.CurrentObject = obj;
            card.ShowDialog();
            card.Dispose();
        }

        /// <summary>
        /// With dialog set to false, the form is shown modeless and is not disposed here. A
        /// modeless WinForms form disposes itself when it is closed.
        /// </summary>
        public static void Execute(Calculation.Database.DBObject obj, bool useCached, bool dialog)
        {
            CardForm card = new CardForm();
            card.UseCachedObject = useCached;
            card.CurrentObject = obj;
            if (dialog)
            {
                card.ShowDialog();
                card.Dispose();
            }
            else
            {
                card.Show();
            }
        }

        /// <summary>
        /// The card's values for its views (for example the link the object was opened from).
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Dictionary<string, object> CurrentObjectsDict
        {
            // Read-only; callers change the returned dictionary itself, and that dictionary
            // belongs to the Card.
            get { return Card.CurrentObjectsDict; }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ObjectBaseList CurrentObjects
        {
            // The getter reads the selected view's objects, while the setter writes
            // Card.CurrentObjects. A value that was just set is therefore read back only in the
            // form the selected view holds it.
            get { return Card.SelectedView.Objects; }
            set
            {
                Card.CurrentObjects = value;
                if (Card.CurrentObj != null)
                {
                    Card.CurrentObj.Tag = this;
                    UpdateHeader();
                }
            }
        }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObject CurrentObject
        {
            // Prefers the first object of the selected view and falls back to Card.CurrentObj when
            // there is no view or it is empty.
            get
            {
                if (Card.SelectedView != null && Card.SelectedView.Objects.Count > 0)
                {
                    return Card.SelectedView.Objects[0];
                }
                else
                    return Card.CurrentObj;
            }
            set
            {
                // A value that is not an ObjectBase becomes null through the "as" cast. In that
                // case the tag and the header are left untouched.
                Card.CurrentObj = value as ObjectBase;
                if (Card.CurrentObj != null)
                {
                    Card.CurrentObj.Tag = this;
                    UpdateHeader();
                }
            }
        }

        /// <summary>
        /// Takes the group caption image and text from the object's chapter when it has one. It
        /// then sets the window title to the object's caption, fills the status strip, and finally
        /// refreshes the command states.
        /// </summary>
        private void UpdateHeader()
        {
            ObjectBase obj = CurrentObject as ObjectBase;
            if (obj.Chapter != null)
            {
                ixsafenGroupControl.CaptionImage = obj.Chapter.Image as Image;
                ixsafenGroupControl.Text = obj.Chapter.Caption;
            }
            this.Text = "Карточка  '" + obj.Caption + "'";
            ObjectStatusStripHelper.SetStatus(statusStrip, obj);

            UpdateStatus();
        }



        /// <summary>
        /// Only rebuilds the header and command states from the current object; nothing is loaded
        /// from the database here.
        /// </summary>
        public void ReloadObjects(bool setToCard)
        {

            UpdateHeader();

        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Escape closes the form and is still passed on to base.ProcessDialogKey. The close goes
        /// through OnClosing, so the card's save step can cancel it.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Clears the Tag that the CurrentObject and CurrentObjects setters pointed at this form,
        /// so the object no longer refers to the closed window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            FormStorage.Save(this);
            if (CurrentObject != null)
                CurrentObject.Tag = null;
            base.OnClosed(e);
        }
        /// <summary>
        /// Card.OnSave receives the closing event arguments, so a card that sets Cancel keeps the
        /// form open. base.OnClosing then raises the Closing event with the same arguments.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            Card.OnSave(e);
            base.OnClosing(e);
        }

        /// <summary>
        /// Closes the form through the same OnClosing save step as Escape.
        /// </summary>
        private void alnezaButton1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clicking the group header lets the user move the object to another chapter. This is
        /// offered only in a form or properties view and only when CanManualEdit allows it. The
        /// chooser opens on the object's current chapter with the tree fully expanded.
        /// </summary>
        private void ixsafenGroupControl_MouseClick(object sender, MouseEventArgs e)
        {


            ObjectBase obj = Card.SelectedView.Objects[0];
            if ((Card.SelectedView is Calculation.Controls.CardViews.FormCardView
                || Card.SelectedView is Calculation.Controls.CardViews.ObjectPropsCardView)
                && (obj as Calculation.Database.ObjectBase).CanManualEdit())
            {
                ChapterSelectorDlg dlg = new ChapterSelectorDlg(obj.Chapter.IChapter, false);
                dlg.ConfigTree.ExpandAll();
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    BaseChapter newChapter = dlg.ConfigTree.SelectedChapter;

                    Type newType = newChapter.GetDataType();
                    Type oldType = obj.Chapter.GetDataType();
                    // Example: picking a chapter whose data type differs from the current one, or
                    // one with no data type, leaves the object and the header unchanged without
                    // any message.
                    if (newType != null && oldType != null && newType.Equals(oldType)) // разрешено только в пределах текущего типа
                    {
                        obj.Chapter = newChapter;
                        UpdateHeader();
                    }
                }
                // The chooser is disposed whether the user confirmed or cancelled.
                dlg.Dispose();
            }
        }
    }
}
