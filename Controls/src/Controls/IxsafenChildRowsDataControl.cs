  /*
   * Shows the child rows of one parent Row in an ObjectsGridView and offers commands to create,
   * link, delete, detach, clone, reorder, print and export them. Setting Row calls UpdateTree,
   * which filters Row.ChildRows by the first chapter listed in VisibleChapters and hands the
   * result to the grid. Each command is registered by name in the constructor; Status decides
   * whether it is visible and enabled, and Execute carries it out. Every command that changes the
   * list copies the grid's RowSource into a new DBObjectList, updates that copy and the parent's
   * child rows together, and raises before and after events that subscribers can use to cancel or
   * to supply objects. It then assigns the copy back and calls Grid.OnChanged, which refreshes the
   * status strip counters.
   */
  using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Calculation.Database;
using Calculation.Service;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using  Calculation;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid.Columns;
using System.Drawing.Design;
using System.Collections;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Service;
namespace Calculation.Controls
{
    /// <summary>
    /// The ISupportInitialize methods are empty, so designer init calls do nothing. IShowCard adds
    /// a separate ShowCachedCard flag, which OpenCard also consults.
    /// </summary>
    public class IxsafenChildRowsDataControl : IxsafenUserControl, System.ComponentModel.ISupportInitialize, IShowCard
    {
        
        #region Declare

        /// <summary>
        /// Raw semicolon-separated chapter identifiers. Only the first entry is ever used, through
        /// VisibleChaptersArray.
        /// </summary>
        private string visibleChapters;
        /// <summary>
        /// Backing field for Row. Assign through the property so the grid is rebuilt.
        /// </summary>
        private Row row;

        /// <summary>
        /// Created in InitializeComponent. Most pass-through properties and events of this control
        /// read or write it directly, so it must exist before any of them is used.
        /// </summary>
        public ObjectsGridView Grid;

        /// <summary>
        /// All is zero rather than the union of the bits, so a value of 0 means every command is
        /// shown. Status tests for All first and only then asks FlagsEditor.FlagExist about a
        /// single flag.
        /// </summary>
        [Flags()]
        [Editor(typeof(FlagsEditor), typeof(UITypeEditor)), TypeConverter(typeof(EnumCustomConverter))]
        public enum VisibleCommandEnum
        {
            All = 0,
            AddNew = 0x00000001,
            Add = 0x00000002,
            Remove = 0x00000004,
            Exclude = 0x00000008,
            Refresh = 0x00000010,
            Find = 0x00000020,
            SelectAll = 0x00000040,
            OpenCard = 0x00000080,
            Edit = 0x00000100,
            /// <summary>
            /// Delete is an alias with the same bit as Remove (0x4), so selecting either name sets
            /// the same flag.
            /// </summary>
            Delete = Remove,
            ChangeChild = 0x00000200,
        }


      /// <summary>
      /// The default is All, so every command gated by this enum starts out visible.
      /// </summary>
      private VisibleCommandEnum visibleCommandEnum = VisibleCommandEnum.All;

        /// <summary>
        /// When true, AddNew opens a RowDialog for each object it creates. When false, each created
        /// object is accepted as if the dialog returned OK.
        /// </summary>
        private bool showCreateDialog = true;
        /// <summary>
        /// When true, objects created, linked or cloned get Row as ParentObject before they are
        /// added to its child rows.
        /// </summary>
        private bool setNewAsChild = true;

        /// <summary>
        /// Built from VisibleChapters on first read and kept from then on.
        /// </summary>
        private List<string> visibleChaptersArray = null;
        /// <summary>
        /// Backs UseCachedObject; OpenCard combines it with the row's IsNew and the IShowCard flag.
        /// </summary>
        private bool showCachedCard = true;

        /// <summary>
        /// Status folds this into CanModify, so setting it disables AddNew, Add, Exclude, Clone and
        /// Remove.
        /// </summary>
        private bool readOnly = false;
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// Read by Remove. When true, removed rows stay in the grid and the parent and are only
        /// flagged.
        /// </summary>
        private bool markDelete = false;

        /// <summary>
        /// These two flags are applied to bar and statusStrip in their property setters.
        /// </summary>
        private bool showToolbar = true;
        private bool showStatus = true;
        private bool autoCreate = false;

        private System.ComponentModel.IContainer components = null;

        #endregion
        Calculation.Database.DBObjectList rowsource = null;
        /// <summary>
        /// Sets up the grid and registers every command. Its status strip needs exactly three
        /// leading items for UpdateStatusStrip.
        /// </summary>
        public IxsafenChildRowsDataControl()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                

                // These override the values InitializeComponent just set on the grid (both true
                // there).
                Grid.EnableEditing = false;
                Grid.SetNodesStyle = false;
              
                // Keeps the total, visible, selected and checked counters current whenever the
                // grid reports a change. Dispose removes this handler.
                Grid.Changed += Grid_Changed;

                Grid.ColumnView.OptionsBehavior.Editable = true;
                ((GridView)Grid.ColumnView).OptionsView.ShowGroupPanel = false;
                
                // Clears the standard context menu, so the DevExpress popup shown from
                // PopupMenuShowing is the only menu over rows.
                ContextMenuStrip = null;
                // The names given here must match the case labels in Execute and Status exactly. A
                // name with no case there falls through to the base implementation.
                AddCommand("AddNew", "Новый", ImageLoader.LoadImage("addd16.png"), true, false, false);
                AddCommand("Remove", "Удалить", ImageLoader.LoadImage("remove16.png"), true, false, false);
                AddCommand("Exclude", "Исключить", ImageLoader.LoadImage("delete2.png"), true, false, false);
                AddCommand("Clone", "Создать копию", ImageLoader.LoadImage("copy16.png"), true, false, false);
                AddCommand("MoveUp", "Вверх", ImageLoader.LoadImage("up.png"), true, false, false);
                AddCommand("MoveDown", "Вниз", ImageLoader.LoadImage("down.png"), true, false, false);
                AddCommand("SelectColumns", "Настроить столбцы", IxsafenIcons.FilterImage, true, false, false);
                AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("refresh16.png"), true, false, false);
                AddCommand("Find", "Найти", ImageLoader.LoadImage("findGrid.png"), true, false, false);
                // The returned command is kept so Ctrl+A can be bound to it. Status enables that
                // hot key only while focus is inside this control.
                var command = AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true, false, false);
                command.HotKey = Keys.A | Keys.Control;
                AddCommand("OpenCard", "Свойства объекта", ImageLoader.LoadImage("Card16.png"), true, false, true);
                AddCommand("Print", "Печать", ImageLoader.LoadImage("print.png"), true, false, false);
                AddCommand("ToExcel", "Передать в Excel", ImageLoader.LoadImage("Doc-Excel.png"), true, false, false);
                // Runs Status for the commands just registered, so their visibility matches
                // VisibleCommands from the start.
                UpdateStatus();


                // UpdateStatusStrip writes to ItemLinks[0], [1] and [2] by index. These three
                // placeholders must therefore be added first and in this order, and SetStatus only
                // ever appends after them.
                statusStrip.AddItem(new IxsafenToolStripItem("", null));
                statusStrip.AddItem(new IxsafenToolStripItem("", null));
                statusStrip.AddItem(new IxsafenToolStripItem("", null));


                ((GridView)Grid.ColumnView).PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(ContentFormGrid_PopupMenuShowing);
            }
        }

        /// <summary>
        /// Looks up a status item by Name, scanning all links so the last match wins. If none
        /// matches, it creates one and appends it. The found or new item then takes the given
        /// glyph, caption, name and item, so repeated calls with one name update a single entry.
        /// </summary>
        public void SetStatus(string name,string text,Image image,object item)
        {
            IxsafenToolStripItem f = null;
            foreach (DevExpress.XtraBars.BarItemLink link in statusStrip.ItemLinks)
            {
                if( link.Item.Name == name)
                {
                    f = link.Item as IxsafenToolStripItem;
                }
            }
            if (f == null)
            {
                f = new IxsafenToolStripItem(text, item);
                statusStrip.AddItem(f);
            }
            f.Glyph = image;
            f.Caption = text;
            f.Name = name;
            f.Item = item;
        }

       
        

        /// <summary>
        /// Shows contextMenu only when the right-click lands on a row cell. Clicks on headers or
        /// empty grid space get no menu from this handler.
        /// </summary>
        private void ContentFormGrid_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            GridView gv = sender as GridView;
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = gv.CalcHitInfo(e.Point);
            if (info.InRowCell)
            {
                 contextMenu.ShowPopup(ck, gv.GridControl.PointToScreen(e.Point));
            }
        }

        /// <summary>
        /// Changing the mask outside design mode reruns UpdateStatus, so the toolbar reflects the
        /// new visibility at once.
        /// </summary>
        public VisibleCommandEnum VisibleCommands
        {
            get { return visibleCommandEnum; }
            set 
            { 
                visibleCommandEnum = value;
                if( !DesignMode )
                    UpdateStatus();
            }
        }


        void Grid_Changed(object sender, EventArgs e)
        {
           

            UpdateStatusStrip();
        }

        /// <summary>
        /// Dispatches on CommandName and returns true for every command handled here. Unknown names
        /// go to the base class.
        /// </summary>
        public override bool Execute(Command sender)
        {
            switch (sender.CommandName)
            {
               
                // Loops creating objects in the first visible chapter. A dialog result of Retry
                // adds the object and starts another; OK adds it and stops; any other result stops
                // without adding.
                case "AddNew":
                    {
                        bool goAhead = true;
                        // Works on a copy of the grid list; the copy replaces RowSource once the
                        // loop ends.
                        DBObjectList newrows = new DBObjectList();
                        DBObjectList selectedrows = new DBObjectList();
                        newrows.AddRange(Grid.RowSource);
                        // добавить
                        
                        while (goAhead)
                        {
                            ObjectBase row = null;
                            // With no resolvable chapter, row stays null and the else branch ends
                            // the loop on the first pass.
                            if (Chapter != null)
                                row = Chapter.CreateObject();
                            if (row != null)
                            {
                                if (SetNewAsChild)
                                {
                                    // After the parent is set, a negative ParentObjId (which the
                                    // existing comment treats as a new object) triggers
                                    // SetCheckOut on the child.
                                    row.ParentObject = Row;
                                    // new object
                                    if (row.ParentObjId < 0)
                                        row.SetCheckOut();
                                }
                                DialogResult dlgres = System.Windows.Forms.DialogResult.OK;
                                
                                // A subscriber to BeforeObjectCreated can set Cancel, which leaves
                                // Execute at once with no grid update. It can also set Handled and
                                // fill Objects to replace the default creation path.
                                ObjectEventArgs ev = new ObjectEventArgs(row);
                                OnBeforeObjectCreated(ev);
                                if (ev.Cancel)
                                    return true;

                                // The default path runs unless the handler both set Handled and
                                // supplied a non-null Objects list.
                                if (ev.Objects == null || !ev.Handled)
                                {
                                    // default code
                                    if (Chapter is Database.Chapter && (Chapter as Database.Chapter).ChapterElement != null)
                                    {
                                        var element = (Chapter as Database.Chapter).ChapterElement;

                                        // new object script
                                        if (element.Options.CreationObjectScript != string.Empty)
                                        {
                                            element.ExecuteScriptMethod(element.Options.CreationObjectScript, new object[] { row });
                                        }
                                        else
                                        {
                                            // new object property
                                            if (element.Options.CreeationObjectProperty != string.Empty)
                                            {
                                                // The property must exist and have a
                                                // PropertyChapter. The user picks a value from its
                                                // chapters; cancelling that pick breaks out of the
                                                // whole while loop and skips the dialog and the add
                                                // for this object.
                                                if (element.Properties[element.Options.CreeationObjectProperty] != null && element.Properties[element.Options.CreeationObjectProperty].PropertyChapter != null)
                                                {
                                                    ObjectBase obj = API.SelectObject(element.Properties[element.Options.CreeationObjectProperty].PropertyChapters, false, "");
                                                    if (obj == null)
                                                        break;

                                                    (row as Row)[element.Options.CreeationObjectProperty] = obj;
                                                }
                                            }

                                        }
                                    }
                                    // If the dialog is skipped, dlgres keeps its initial OK. The
                                    // object is then added and the loop ends after one pass.
                                    if (ShowCreateDialog)
                                    {
                                        using (var f = new Calculation.Controls.Dialogs.RowDialog(row))
                                        {
                                            dlgres = f.ShowDialog(this);
                                        }
                                    }

                                    if (dlgres == System.Windows.Forms.DialogResult.OK || dlgres == System.Windows.Forms.DialogResult.Retry)
                                    {
                                        if (dlgres == System.Windows.Forms.DialogResult.OK)
                                            goAhead = false;

                                        // BeforeObjectAdded can veto each object separately. A
                                        // vetoed object is simply not added, and the loop still
                                        // follows the dialog result.
                                        var e = new ObjectEventArgs(row);
                                        OnBeforeObjectAdded(e);
                                        if (!e.Cancel)
                                        {
                                            newrows.Add(row);
                                            selectedrows.Add(row);
                                            Row.AddChildRow(row);
                                            OnAfterObjectAdded(new ObjectEventArgs(row));
                                        }
                                    }
                                    else
                                        goAhead = false;
                                }
                                else
                                {
                                    // Objects from the event are added once, each still passing
                                    // through BeforeObjectAdded, and then the loop ends.
                                    goAhead = false;
                                    // Данные с события
                                    foreach (ObjectBase r in ev.Objects)
                                    {
                                        var e = new ObjectEventArgs(r);
                                        OnBeforeObjectAdded(e);
                                        if (!e.Cancel)
                                        {
                                            newrows.Add(r);
                                            selectedrows.Add(r);
                                            
                                            Row.AddChildRow(r);
                                            OnAfterObjectAdded(new ObjectEventArgs(r));
                                        }
                                    }

                                }
                            }
                            else
                            {
                                goAhead = false;
                            }
                        }
                        // Replaces the list, redraws and selects only the objects added in this
                        // run. AfterObjectsAdded fires once for the whole batch even if nothing
                        // was added.
                        Grid.RowSource = newrows;
                        Grid.Refresh();
                        Grid.Selected = selectedrows;
                        
                        OnAfterObjectsAdded(System.EventArgs.Empty);
                        Grid.OnChanged();
                    }
                    return true;
                case "Print":
                    Grid.Print();
                    return true;
                case "ToExcel":

                    Grid.ExportToXLS();

                    return true;

                // Links existing objects as children. If BeforeObjectSelectedForAdd sets Handled,
                // its Objects are used and no LinkDialog is shown; otherwise the dialog repeats
                // while it returns Retry.
                case "Add":
                    {
                        // добавить
                        bool goAhead = true;
                        DBObjectList newrows = new DBObjectList();
                        DBObjectList selectedrows = new DBObjectList();
                        newrows.AddRange(Grid.RowSource);
                        // до запуска диалога
                        ObjectEventArgs ev = new ObjectEventArgs();
                        OnBeforeObjectSelectedForAdd(ev);
                        if (ev.Handled)
                        {
                            // In this path BeforeObjectAdded is not raised for the supplied
                            // objects.
                            if (!ev.Cancel && ev.Objects != null)
                            {

                                foreach (DBObject row in ev.Objects)
                                {
                                    var eValue = row as ObjectBase;
                                    if (SetNewAsChild)
                                    {
                                        if (eValue.ParentObjId != 0)
                                        {
                                            // Declining to re-parent an already owned object here
                                            // breaks out of the loop, so the objects after it are
                                            // not linked either.
                                            if( IxsafenMessage.ShowQuestion(string.Format("Для объекта '{0}' уже назначен владелец, назначить нового владельца",row.Caption))!=MessageResult.OK )
                                            {
                                                break;
                                            }
                                        }
                                        eValue.ParentObject = Row;
                                        // new object
                                        if (eValue.ParentObjId < 0)
                                             eValue.SetCheckOut();
                                    }

                                    newrows.Add(row);
                                    selectedrows.Add(row);
                                    Row.AddChildRow(eValue);
                                    OnAfterObjectAdded(new ObjectEventArgs(eValue));
                                }
                            }
                        }
                        else
                        {
                            while (goAhead)
                            {
                                // Requires Chapter to resolve, since its IChapter is passed
                                // straight to the dialog.
                                using (var f = new Calculation.Controls.Dialogs.LinkDialog(Chapter.IChapter, IxsafenDateTime.MaxTime))
                                {
                                var dlgres = f.ShowDialog(this);
                                if (dlgres == System.Windows.Forms.DialogResult.OK || dlgres == System.Windows.Forms.DialogResult.Retry)
                                {
                                    for (int i = 0; i < f.SelectedRows.Count; i++)
                                    {
                                        var row = f.SelectedRows[i] as ObjectBase;
                                        if (SetNewAsChild)
                                        {
                                            if (row.ParentObjId != 0)
                                            {
                                                // In the dialog path, declining only skips this
                                                // object and moves on to the next selected one.
                                                if (IxsafenMessage.ShowQuestion(string.Format("Для объекта '{0}' уже назначен владелец, назначить нового владельца", row.Caption)) != MessageResult.OK)
                                                {
                                                    continue;
                                                }
                                            }
                                            row.ParentObject = Row;
                                            // new object
                                            if (row.ParentObjId < 0)
                                                row.SetCheckOut();
                                        }

                                        var eparams = new ObjectEventArgs(row);
                                        OnBeforeObjectAdded(eparams);
                                        if (!eparams.Cancel)
                                        {
                                            newrows.Add(row);
                                            selectedrows.Add(row);
                                            Row.AddChildRow(row);
                                            OnAfterObjectAdded(new ObjectEventArgs(row));

                                        }
                                    }
                                    // Retry keeps the loop running and reopens the dialog with the
                                    // accumulated rows kept; OK ends it after adding.
                                    if (dlgres == System.Windows.Forms.DialogResult.OK)
                                        goAhead = false;

                                }
                                else
                                    goAhead = false;
                                }
                            }
                        }
                        // Unlike AddNew and Clone, this does not change the grid selection after
                        // linking.
                        Grid.RowSource = newrows;
                        Grid.Refresh();
                        OnAfterObjectsAdded(System.EventArgs.Empty);
                        Grid.OnChanged();
                    }
                    return true;

                // Deletes the selected rows. If BeforeObjectDeleted sets Handled, nothing else
                // happens: no confirmation, no removal and no after event.
                case "Remove":
                    {
                        DBObjectList removedSource = Grid.Selected;


                        DBObjectList newrows = new DBObjectList();
                        newrows.AddRange(Grid.RowSource);

                        ObjectEventArgs oev = new ObjectEventArgs(new ObjectBaseList(removedSource));
                        OnBeforeObjectDeleted(oev);
                        if (!oev.Handled)
                        {
                            if (IxsafenMessage.ShowQuestion("Удалить выбранные элементы?") == MessageResult.OK)
                            {
                                DBObjectList newres = new DBObjectList();

                                foreach (ObjectBase row in removedSource)
                                {
                                    // Only new rows or rows that allow deletion are processed;
                                    // others stay untouched and are left out of the after-event
                                    // list.
                                    if (row.IsNew || row.CanDelete())
                                    {
                                        if( !MarkDelete )
                                            newrows.Remove(row);
                                    


                                        newres.Add(row);

                                        // With MarkDelete, the row stays in the grid and the
                                        // parent but gets the Temp and CancelUpdate flags instead
                                        // of being removed.
                                        if (!MarkDelete)
                                            Row.RemoveChildRow(row);
                                        else
                                        {
                                            row.SetFlag(ObjectFlags.Temp);
                                            row.SetFlag(ObjectFlags.CancelUpdate);
                                        }
                                    }
                                }
                                Grid.RowSource = newrows;
                                Grid.OnChanged();
                                // AfterObjectDeleted receives only the rows actually processed.
                                // For example, with 3 selected rows of which 1 fails CanDelete and
                                // is not new, 2 are passed.
                                oev = new ObjectEventArgs(new ObjectBaseList(newres));
                                OnAfterObjectDeleted(oev);
                            }
                        }
                    }
                    return true;
                // Detaches selected children without deleting them; each one must pass CanModify.
                case "Exclude":
                    {
                        DBObjectList removedSource = Grid.Selected;


                        DBObjectList newrows = new DBObjectList();
                        newrows.AddRange(Grid.RowSource);

                        ObjectEventArgs oev = new ObjectEventArgs(new ObjectBaseList(removedSource));
                        OnBeforeObjectExcluded(oev);
                        if (!oev.Handled)
                        {
                            if (IxsafenMessage.ShowQuestion("Исключить выбранные элементы?") == MessageResult.OK)
                            {
                                DBObjectList newres = new DBObjectList();

                                foreach (ObjectBase row in removedSource)
                                {
                                    if( row.CanModify())
                                    {
                                        newrows.Remove(row);
                                        // The row leaves both the grid copy and the parent's
                                        // ChildRows, and its ParentObject is cleared. The parent
                                        // then records it through AddChangedObjects.
                                        Row.ChildRows.Remove(row);
                                        row.ParentObject = null;
                                     
                                        newres.Add(row);

                                        Row.AddChangedObjects(row);
                                    }
                                }
                                
                                Grid.RowSource = newrows;
                                Grid.OnChanged();
                                oev = new ObjectEventArgs(new ObjectBaseList(newres));
                                OnAfterObjectExcluded(oev);
                            }
                        }
                    }
                    return true;

                // Raises CloneObjects through the delegate itself. Status shows Clone only when a
                // handler is subscribed, and this call depends on that.
                case "Clone":
                    {
                        // клонировать
                        DBObjectList coll = new DBObjectList();
                        DBObjectList selectedrows = new DBObjectList();
                        coll.AddRange(Grid.RowSource);
                        
                        ObjectEventArgs ev = new ObjectEventArgs(new ObjectBaseList());
                        CloneObjects(this, ev);

                        // If the handler returns Objects null, or empty without Cancel, each
                        // selected row is deep-cloned with Clone(true, false). For example, 3
                        // selected rows with an empty, uncancelled result give 3 clones. An empty
                        // result with Cancel set adds nothing.
                        if (ev.Objects == null || (ev.Objects.Count == 0 && !ev.Cancel))
                        {
                            ev.Objects = new ObjectBaseList();
                            foreach (DBObject row in Selected)
                            {
                                ev.Objects.Add(row.Clone(true, false) as ObjectBase);

                            }
                        }
                        // Cancel is not checked here, so a non-empty list from the handler is
                        // always processed.
                        if (ev.Objects.Count > 0)
                        {
                            foreach (ObjectBase row in ev.Objects)
                            {

                                if (SetNewAsChild)
                                {
                                    row.ParentObject = Row;
                                    // new object
                                    if (row.ParentObjId < 0)
                                        row.SetCheckOut();
                                }
                                // добавить
                                ObjectEventArgs eArg = new ObjectEventArgs(row);
                                OnBeforeObjectAdded(eArg);
                                if (!eArg.Cancel)
                                {
                                    coll.Add(row);
                                    selectedrows.Add(row);
                                    Row.AddChildRow(row);
                                    OnAfterObjectAdded(new ObjectEventArgs(row));
                                }

                            }
                            Grid.RowSource = coll;
                            ((Control)Grid).Refresh();
                            Grid.Selected = selectedrows;

                            OnAfterObjectsAdded(System.EventArgs.Empty);
                            Grid.OnChanged();
                        }
                    }
                    return true;
                // Raises RefreshGrid so the owner can reload data, then redraws; the Refresh
                // override resets grid tags first.
                case "Refresh":
                    {                        
                        // обновить
                        OnRefreshGrid(System.EventArgs.Empty);
                        this.Refresh();
                    }
                    return true;
                case "OpenCard":
                    {
                        OpenCard();
                    }
                    return true;
                case "SelectColumns":
                    {
                        // Column setup is skipped entirely while the grid's filter is locked.
                        if (!Grid.LockFilter)
                            Grid.FilterProperties();
                    }
                    return true;
                case "Find":
                    {
                        Grid.ShowSearchBox("");
                    }
                    return true;
                case "SelectAll":
                    {
                        Grid.SelectAll();
                    }
                    return true;
                case "MoveUp":
                    {
                        MoveUp();
                        return true;
                    }
                case "MoveDown":
                    {
                        MoveDown();
                        return true;
                    }

            }
            return base.Execute(sender);
        }
        /// <summary>
        /// Moves the first selected row one step up in ItemIndex order by swapping its ItemIndex
        /// with the row just before it. ItemIndex is reached through dynamic, so every row in
        /// RowSource must expose it. Example: with ItemIndex 1, 2, 3 and the second row selected,
        /// index is 1, and the selected row takes 1 while its neighbour takes 2. At index 0 nothing
        /// changes. Two rows with equal ItemIndex swap equal values, so no visible move happens.
        /// </summary>
        public void MoveUp()
        {
            dynamic row = Selected.First;
            if(row!=null)
            {
                
                dynamic maxRow = null;

                // Order is rebuilt from ItemIndex on each call rather than taken from the grid's
                // display order.
                var orderedRows = Grid.RowSource.OrderBy(x => ((dynamic)x).ItemIndex).ToList();

                int index = orderedRows.IndexOf(row);

                if(index > 0)
                {
                    maxRow = orderedRows[index-1];

                    var s = maxRow.ItemIndex;

                    int v = row.ItemIndex;

                    row.ItemIndex = s;
                    maxRow.ItemIndex = v;

                    Grid.OnChanged();
                }
            }
        }
        /// <summary>
        /// Mirror of MoveUp: swaps the first selected row's ItemIndex with the next row's. For the
        /// last row, index equals Count - 1, so nothing happens.
        /// </summary>
        public void MoveDown()
        {
            dynamic row = Selected.First;
            if(row !=null)
            {
                dynamic maxRow = null;

                var orderedRows = Grid.RowSource.OrderBy(x => ((dynamic)x).ItemIndex).ToList();

                int index = orderedRows.IndexOf(row);

                if (index < orderedRows.Count - 1)
                {
                    maxRow = orderedRows[index + 1];

                    var s = maxRow.ItemIndex;

                    int v = row.ItemIndex;

                    row.ItemIndex = s;
                    maxRow.ItemIndex = v;

                    Grid.OnChanged();
                }
            }
        }
        /// <summary>
        /// Applies the same visibility gate as Status, then opens a modal card for the first
        /// selected row only. With no selection it returns quietly.
        /// </summary>
        public void OpenCard()
        {
            if ((VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.OpenCard) || Options.Instance.ViewOptions.DebugMode) || User.CurrentUser.IsAdmin)
            {

                if (Grid.Selected.Count == 0)
                    return;

                var row = Grid.Selected[0];

                CardForm form = new CardForm();

                // A local copy, so the control's own setting is not changed. The cached object is
                // used if the property is set, if the row is new, or if the IShowCard flag is on.
                var UseCachedObject = this.UseCachedObject;
                if( !UseCachedObject )
                    if( row.IsNew)
                        UseCachedObject = true;
                if( !UseCachedObject)
                    if (((IShowCard)this).ShowCachedCard)
                        UseCachedObject = true;
                 
                form.UseCachedObject = UseCachedObject;
                form.CurrentObject = row;

                // The form is disposed after its modal run, and the grid is refreshed so edits
                // made in the card show.
                form.ShowDialog();
                form.Dispose();
                this.Refresh();
            }
        }




        #region Properties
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
        /// Уникальный идентификатор раздела, который будет показываться
        /// </summary>
        public string VisibleChapters
        {
            get { return visibleChapters; }
            set
            {
                visibleChapters = value;
            }
        }
        /// <summary>
        /// Строка, для которой показывается иерархия
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Row Row
        {
            // Each assignment rebuilds the grid through UpdateTree. Assigning null leaves an empty
            // grid with no chapter.
            get { return row; }
            set
            {
                row = value;

                UpdateTree();
            }
        }
        /// <summary>
        /// Уникальные идентификаторы видимых разделов
        /// </summary>
        List<string> VisibleChaptersArray
        {
            // Splits on ';' without trimming and keeps empty parts. "a;b" gives ["a","b"], "a; b"
            // gives ["a"," b"] and "a;" gives ["a",""]. It returns null when VisibleChapters is
            // null or blank.
            get
            {
                if (visibleChaptersArray == null && VisibleChapters != null && VisibleChapters.Trim() != string.Empty)
                {
                    visibleChaptersArray = new List<string>();
                    visibleChaptersArray.AddRange(VisibleChapters.Split(new char[] { ';' }));
                }
                return visibleChaptersArray;
            }
        }
        /// <summary>
        /// Текущий раздел
        /// </summary>
        internal BaseChapter Chapter
        {
            // Computed on each read. With a Row set, the chapter is looked up through
            // Row.Part.FindChapter; otherwise Database.Part.GetChapter is used. Both need at least
            // one identifier.
            get
            {
                BaseChapter chapter = null;
                if( VisibleChaptersArray != null && VisibleChaptersArray.Count > 0 )
                      chapter = Database.Part.GetChapter(VisibleChaptersArray[0]);
                if( Row !=null && VisibleChaptersArray != null && VisibleChaptersArray.Count > 0 )
                    chapter = Row.Part.FindChapter(VisibleChaptersArray[0]);
                return chapter;
            }
        }
        /// <summary>
        /// Обновить дерево
        /// </summary>
        public void UpdateTree()
        {            
          
            // Unlike Chapter, this resolves the chapter only through Row.Part. With no Row, the
            // grid gets no chapter and an empty list.
            BaseChapter chapter = null;
            ObjectBaseList rows = new ObjectBaseList();
            if (Row != null)
            {
                if (VisibleChaptersArray != null && VisibleChaptersArray.Count > 0)
                    chapter = Row.Part.FindChapter(VisibleChaptersArray[0]);

                // для текущего раздела
                foreach (ObjectBase r in Row.ChildRows)
                {
                    // With no chapter, every child row is shown; otherwise only children whose
                    // chapter is that chapter's subchapter.
                    if (chapter == null || r.Chapter.IsSubchapterOf(chapter))
                    {
                        rows.Add(r);
                    }

                }
            }
            // The chapter is assigned before the rows so the grid has it when RowSource changes.
            Grid.Chapter = chapter;
            Grid.RowSource = rows;

            UpdateStatusStrip();

        }
       
        /// <summary>
        /// Показывать кешированный объект
        /// </summary>
        public bool UseCachedObject
        {
            // The setter also pushes the value to Grid.UseCachedObject. IShowCard.ShowCachedCard
            // writes the same grid property, so whichever was set last wins on the grid while the
            // two fields stay separate.
            get { return showCachedCard; }
            set
            {
                showCachedCard = value;
                Grid.UseCachedObject = value;                
            }
        }
        /// <summary>
        /// Сравнивать объявленный тип с текущим
        /// </summary>
        public CompareChaptersEnum СompareChapters
        {
            get { return Grid.СompareChapters; }
            set { Grid.СompareChapters = value; }
        }
        #endregion
        
        
        /// <summary>
        /// CanModify is computed once per call. It needs a Row that allows manual editing and
        /// ReadOnly to be false. Print, ToExcel and SelectColumns have no case here and are decided
        /// by the base class.
        /// </summary>
        public override bool Status(Command sender)
        {
            bool CanModify = Row != null && Row.CanManualEdit() && !ReadOnly;

            switch (sender.CommandName)
            {
                
                case "OpenCard":
                    {
                        sender.Visible = (VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.OpenCard) || Options.Instance.ViewOptions.DebugMode) || User.CurrentUser.IsAdmin;
                        // Enabled only for exactly one selected row, although OpenCard itself
                        // would use the first of several.
                        sender.Enabled = Grid.Selected.Count == 1;
                    }
                    return true;
                case "SelectAll":
                    {
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.SelectAll);
                        sender.Enabled = true;
                        // Ctrl+A is active only while this control holds focus with an active
                        // child control, so it does not capture the shortcut elsewhere on the
                        // form.
                        sender.HotKeyEnabled = (ContainsFocus && ActiveControl != null);
                    }
                    return true;
                case "AddNew":
                    {
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.AddNew);
                        sender.Enabled = CanModify;
                    }
                    return true;
                case "Add":
                    {
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Add);
                        sender.Enabled = CanModify;
                    }
                    return true;
                case "Exclude":
                    {
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Exclude);
                        sender.Enabled = CanModify;
                    }
                    return true;
                case "Clone":
                    {
                        // Visibility depends on whether CloneObjects has a subscriber, not on
                        // VisibleCommands.
                        sender.Visible = CloneObjects != null;
                        sender.Enabled = CanModify;
                    }
                    return true;
                case "Find":
                    {
                        // Find and Refresh set only visibility, so their enabled state is left as
                        // the base or command default gives it.
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Find);
                    }
                    return true;
                // обновить
                case "Refresh":
                    {
                        sender.Visible = VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Refresh);
                    }
                    return true;
                case "Remove":
                    {
                        sender.Visible = (VisibleCommands == VisibleCommandEnum.All || FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Remove));
                        sender.Enabled = CanModify;
                    }
                    return true;
                case "MoveUp":
                    {
                        // Reordering is offered only when the current chapter element has an
                        // ItemIndex property, whatever the VisibleCommands mask says. It is
                        // enabled even when Row is null or ReadOnly is set.
                        sender.Visible = (Chapter != null && Chapter.IChapter is ChapterElement && (Chapter.IChapter as ChapterElement).Properties["ItemIndex"]!=null);
                        sender.Enabled = true;
                    }
                    return true;
                case "MoveDown":
                    {
                        sender.Visible = (Chapter != null && Chapter.IChapter is ChapterElement && (Chapter.IChapter as ChapterElement).Properties["ItemIndex"]!=null);
                        sender.Enabled = true;
                    }
                    return true;

            }
            return base.Status(sender);
        }

        public bool MarkDelete
        {
            get { return markDelete; }
            set { markDelete = value; }
        }


        public bool ShowToolbar
        {
            get { return showToolbar; }
            set 
            { 
                showToolbar = value;
                // Assumes the inherited bar still exists; Dispose sets it to null.
                bar.Visible = showToolbar;
            }
        }


        public bool ShowStatus
        {
            get { return showStatus; }
            set 
            { 
                showStatus = value;
                statusStrip.Visible = showStatus;
            }
        }

        [Browsable(true), DisplayName("Создавать автоматически")]
        public bool AutoCreate
        {
            get { return autoCreate; }
            set { autoCreate = value; }
        }
        public bool MultiSelect
        {
            get { return Grid.MultiSelect; }
            set { Grid.MultiSelect = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IComparer<DBObject> Comparer
        {
            get { return Grid.Comparer; }
            set { Grid.Comparer = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ColumnInfo> UserColumns
        {
            get { return Grid.UserColumns; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridColumnCollection Columns
        {
            get { return Grid.Columns; }
        }
        public bool PlainGrid
        {
            get { return Grid.PlainGrid; }
            set { Grid.PlainGrid = value; }
        }
        /// <summary>
        /// Tags are reset before the base redraw. The Refresh command and OpenCard both go through
        /// this override.
        /// </summary>
        public override void Refresh()
        {
            Grid.ResetTags();
            base.Refresh();
        }
        public event EventHandler RefreshGrid;
        protected virtual void OnRefreshGrid(System.EventArgs e)
        {         
            if (RefreshGrid != null)
            {
                RefreshGrid(this, e);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList GridRowSource
        {
            get { return Grid.RowSource; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<int> SelectedRows
        {
            get { return Grid.SelectedRows; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList Selected
        {
            get { return Grid.Selected; }
            set { Grid.Selected = value; }
        }
        /// <summary>
        /// These forwarders attach handlers straight to Grid, so the sender and arguments they
        /// receive are whatever the grid passes.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                Grid.SelectionChanged += value;
            }
            remove
            {
                Grid.SelectionChanged -= value;
            }
        }
        public event PropertyEventHandler BeforePropertyValueChanged
        {
            add
            {
                Grid.BeforePropertyValueChanged += value;
            }
            remove
            {
                Grid.BeforePropertyValueChanged -= value;
            }
        }
        public event PropertyEventHandler AfterPropertyValueChanged
        {
            add
            {
                Grid.AfterPropertyValueChanged += value;
            }
            remove
            {
                Grid.AfterPropertyValueChanged -= value;
            }
        }
        public event ValueChangedEventHandler ValueChanged
        {
            add
            {
                Grid.ValueChanged += value;
            }
            remove
            {
                Grid.ValueChanged -= value;
            }
        }
       
        #region ISupportInitialize Members

        /// <summary>
        /// Required by ISupportInitialize for designer-generated code; both calls are deliberately
        /// empty.
        /// </summary>
        public void BeginInit()
        {

        }

        public void EndInit()
        {

        }

        #endregion

        /// <summary>
        /// Selection changes refresh the counters and command states; the OpenCard enabled state
        /// depends on the selected count.
        /// </summary>
        void Grid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateStatusStrip();
            UpdateStatus();
        }

        /// <summary>
        /// Writes three captions by position. For example, 10 rows with 7 visible, 2 selected and 0
        /// checked give total 10 and visible 7, selected 2, and checked 0. A null RowSource counts
        /// as 0, but the selected and checked lists are read without a null check.
        /// </summary>
        private void UpdateStatusStrip()
        {
            var cnt = 0;
            if( Grid.RowSource!=null )
            cnt = Grid.RowSource.Count;
            (statusStrip.ItemLinks[0].Item as IxsafenToolStripItem).Caption = "Всего: " + cnt.ToString() + " , Видимые " + Grid.VisibleObjectsCount.ToString();
            (statusStrip.ItemLinks[1].Item as IxsafenToolStripItem).Caption = "Выбрано: " + Grid.Selected.Count.ToString();
            (statusStrip.ItemLinks[2].Item as IxsafenToolStripItem).Caption = "Отмечено: " + Grid.Checked.Count.ToString();
        }

        #region Events

        /// <summary>
        /// Вызывается после добавления объекта
        /// Данное событие вызывается для каждого объекта по отдельности
        /// </summary>
        public event ObjectEventHandler AfterObjectAdded;
        /// <summary>
        /// Raised once per object that passed BeforeObjectAdded, in AddNew, Add and Clone, and also
        /// for objects supplied by a handled BeforeObjectSelectedForAdd.
        /// </summary>
        protected virtual void OnAfterObjectAdded(ObjectEventArgs e)
        {
            if (AfterObjectAdded != null)
            {
                AfterObjectAdded(this, e);
            }
        }

        /// <summary>
        /// Вызывается после добавления объектов
        /// Данное событие вызывается для всей группы
        /// </summary>
        public event EventHandler AfterObjectsAdded;
        /// <summary>
        /// Raised once per AddNew, Add or Clone run, after RowSource has been reassigned, even when
        /// no object was added.
        /// </summary>
        protected virtual void OnAfterObjectsAdded(System.EventArgs e)
        {
            if (AfterObjectsAdded != null)
            {
                AfterObjectsAdded(this, e);
            }
        }
        /// <summary>
        /// Вызывается до добавления объекта
        /// Данное событие вызывается для каждого объекта по отдельности
        /// </summary>
        public event ObjectEventHandler BeforeObjectAdded;
        /// <summary>
        /// Setting Cancel skips only the current object. The handled path of Add does not raise
        /// this event.
        /// </summary>
        protected virtual void OnBeforeObjectAdded(ObjectEventArgs e)
        {
            if (BeforeObjectAdded != null)
            {
                BeforeObjectAdded(this, e);
            }
        }
        // клонировать
        public event ObjectEventHandler CloneObjects;
        protected virtual void OnCloneObjects(ObjectEventArgs e)
        {
            if (CloneObjects != null)
            {
                CloneObjects(this, e);
            }
        }

        /// <summary>
        /// Вызывается до отображения диалога поиска
        /// </summary>
        public event ObjectEventHandler BeforeObjectSelectedForAdd;
        /// <summary>
        /// Setting Handled replaces the LinkDialog with the handler's Objects. With Cancel set or
        /// Objects null, nothing is linked, but RowSource is still reassigned.
        /// </summary>
        protected virtual void OnBeforeObjectSelectedForAdd(ObjectEventArgs e)
        {
            if (BeforeObjectSelectedForAdd != null)
            {
                BeforeObjectSelectedForAdd(this, e);
            }
        }

        /// <summary>
        /// Вызывается до удаления объекта
        /// </summary>
        public event ObjectEventHandler BeforeObjectDeleted;
        /// <summary>
        /// Receives the whole selection. Setting Handled suppresses the confirmation and the
        /// built-in removal.
        /// </summary>
        protected virtual void OnBeforeObjectDeleted(ObjectEventArgs e)
        {
            if (BeforeObjectDeleted != null)
            {
                BeforeObjectDeleted(this, e);
            }
        }
        /// <summary>
        /// Вызывается до исключения объекта
        /// </summary>
        public event ObjectEventHandler BeforeObjectExcluded;
        /// <summary>
        /// Receives the whole selection. Setting Handled suppresses the confirmation and the
        /// built-in detaching.
        /// </summary>
        protected virtual void OnBeforeObjectExcluded(ObjectEventArgs e)
        {
            if (BeforeObjectExcluded != null)
            {
                BeforeObjectExcluded(this, e);
            }
        }

        /// <summary>
        /// Вызывается после удаления объекта
        /// </summary>
        public event ObjectEventHandler AfterObjectDeleted;
        /// <summary>
        /// Receives only the rows actually removed or flagged.
        /// </summary>
        protected virtual void OnAfterObjectDeleted(ObjectEventArgs e)
        {
            if (AfterObjectDeleted != null)
            {
                AfterObjectDeleted(this, e);
            }
        }
        /// <summary>
        /// Вызывается после исключения объекта
        /// </summary>
        public event ObjectEventHandler AfterObjectExcluded;
        /// <summary>
        /// Receives only the rows that passed CanModify and were detached.
        /// </summary>
        protected virtual void OnAfterObjectExcluded(ObjectEventArgs e)
        {
            if (AfterObjectExcluded != null)
            {
                AfterObjectExcluded(this, e);
            }
        }
        /// <summary>
        /// Вызывается после создания объекта
        /// </summary>
        public event ObjectEventHandler BeforeObjectCreated;
        /// <summary>
        /// Raised right after Chapter.CreateObject and parenting, before any script, property pick
        /// or dialog runs.
        /// </summary>
        protected virtual void OnBeforeObjectCreated(ObjectEventArgs e)
        {
            if (BeforeObjectCreated != null)
            {
                BeforeObjectCreated(this, e);
            }
        }
        #endregion

        /// <summary>
        /// A double-click opens the card unless a cell editor is active, so clicks used for editing
        /// do not pop up the card.
        /// </summary>
        private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!Grid.InEditMode)
            {
                OpenCard();
            }
        }

        #region IShowCard Members
        /// <summary>
        /// Explicit interface flag kept apart from showCachedCard. OpenCard reads it through an
        /// IShowCard cast, and setting it also updates Grid.UseCachedObject.
        /// </summary>
        bool IShowCard.ShowCachedCard { get => iShowCardShowCachedCard; set { iShowCardShowCachedCard = value; Grid.UseCachedObject = value; } }
        bool iShowCardShowCachedCard = false;
        #endregion

        /// <summary>
        /// Disposes designer components, drops references to the toolbar and the parent row, and
        /// unhooks the grid's Changed handler before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            bar = null;
            row = null;
            Grid.Changed -= Grid_Changed;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid and docks it into panel1. panel1, contextMenu, bar, statusStrip and ck
        /// are not declared in this class, so they come from the base. EnableEditing and
        /// SetNodesStyle set here are overridden to false by the constructor. The SelectionChanged
        /// and MouseDoubleClick handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new ObjectsGridView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Grid);
            this.panel1.Size = new System.Drawing.Size(546, 254);
            // 
            // Grid
            // 
            this.Grid.Comparer = null;
            this.Grid.CreateStatusColumn = true;
            this.Grid.CreateTypeColumn = true;
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.EnableEditing = true;
            this.Grid.FilterAutoload = true;
            this.Grid.FilterChapter = null;
            this.Grid.FilterName = "";
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.LockFilter = false;
            this.Grid.MultiSelect = true;
            this.Grid.Name = "Grid";
            this.Grid.PlainGrid = false;
            this.Grid.PopupMenu = null;
            this.Grid.SelectedObject = null;
            this.Grid.SelectedObjects = new object[0];
            this.Grid.SetNodesStyle = true;
            this.Grid.Size = new System.Drawing.Size(546, 254);
            this.Grid.TabIndex = 0;
            this.Grid.UseCachedObject = false;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            this.Grid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseDoubleClick);
            // 
            // IxsafenChildRowsDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IxsafenChildRowsDataControl";
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }

}
