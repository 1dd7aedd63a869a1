/*
 * Shows a list of database objects in a DevExpress grid and fills its unbound cells on demand.
 * Setting RowSource subscribes to the list's structure event, can reload the filter, and rebuilds
 * the grid through UpdateTree, which saves the view state, recreates columns, binds the list and
 * restores the view state. Cells are filled by CustomUnboundColumnData through GetCellData, which
 * returns a CellTag cached in RowTags under object id and field name, or builds a new one in
 * GetData from property descriptors. Selection, checked, visible and group-row properties convert
 * between grid row handles and DBObjectList. With ExternalEvents on, database change notifications
 * update or remove matching rows, and the static GetRowTags builds the status icons with tooltips
 * for each object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using System.ComponentModel;
using Calculation.Database;
using DevExpress.XtraEditors.Repository;
using Calculation.Database.Filters;
using Controls.Filters;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Interfaces;
using DevExpress.XtraEditors;
using Calculation.Database.Service;
using System.Drawing.Printing;
using System.Data;
using System.Drawing;
using Service;
using System.Threading.Tasks;
using DevExpress.XtraGrid.Columns;
using System.Runtime.Remoting.Messaging;
using Calculation.Controls.DataGrid.Editor;

namespace Calculation.Controls
{
    /// <summary>
    /// Tree grid view bound to a DBObjectList, with cell values computed per object and cached in
    /// row and cell tags.
    /// </summary>
    public class ObjectsGridView : IxsafenDXTreeGridView
    {


        /// <summary>
        /// Backing field for RowSource; assign through the property so that the StructureChanged
        /// subscription follows the current list.
        /// </summary>
        private DBObjectList rowSource;
        /// <summary>
        /// Turns on double-buffered user painting to reduce flicker, then allows multi-selection,
        /// in-place editing, and adding and deleting rows in the column view.
        /// </summary>
        public ObjectsGridView()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);


            this.MultiSelect = true;
            this.ColumnView.OptionsBehavior.Editable = true;
            this.ColumnView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.ColumnView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
        }

        /// <summary>
        /// Passes straight through to the base property and adds no behaviour of its own.
        /// </summary>
        public override BaseChapter Chapter
        {
            get
            {
                return base.Chapter;
            }
            set => base.Chapter = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList Rows
        {
            // Builds a new list on each call by passing indexes 0 to RowCount-1 to GetRow as row
            // handles; a row that is not a DBObject is added as null, whereas ViewRowSource skips
            // such rows.
            get
            {
                DBObjectList rows = new DBObjectList();
                for (int i = 0; i < ColumnView.RowCount; i++)
                {
                    DBObject row = ColumnView.GetRow(i) as DBObject;
                    rows.Add(row);
                }
                return rows;
            }
        }

        /// <summary>
        /// Set only through ExternalEvents, whose setter also attaches or detaches the service
        /// handler.
        /// </summary>
        bool externalEvents = false;



        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DBObjectList RowSource
        {
            get { return rowSource; }
            // RowSource still returns the old list at this point, so the handler is removed from
            // the list being replaced before the field changes. After the assignment the new list
            // is hooked, the filter is cleared when FilterAutoload is set, LoadFilter runs only if
            // the first row is an IChapterType with a non-null ChapterType, and UpdateTree
            // rebuilds the grid in every case, including when the value is null.
            set
            {
                if (RowSource != null)
                    RowSource.StructureChanged -= new EventHandler(RowSource_StructureChanged);

                rowSource = value;
                if (FilterAutoload) filter = null;
                if (RowSource != null)
                {
                    RowSource.StructureChanged += new EventHandler(RowSource_StructureChanged);
                }
                if (rowSource != null && rowSource.Count>0 && rowSource[0] is IChapterType)
                {
                    string sectionName = (rowSource[0] as IChapterType).ChapterType;
                    if (sectionName != null)
                    {
                        sectionName += "_DataGrid";
                        LoadFilter();
                    }
                }
                UpdateTree();
            }
        }

        private void RowSource_StructureChanged(object sender, EventArgs e)
        {


        }





        public bool ExternalEvents
        {
            get { return externalEvents; }
            // True adds the handler and false removes one copy of it; assigning true twice adds it
            // twice, so each notification is handled twice until false is assigned as many times.
            set
            {
                externalEvents = value;
                if (value)
                {
                    DBMessagesService.AfterObjectChanges += new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
                }
                else
                {
                    DBMessagesService.AfterObjectChanges -= new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
                }
            }
        }

        /// <summary>
        /// Matches each notified ObjectBase to a grid row by ObjectId. Update copies the data
        /// fields into the existing grid object, so the row keeps its instance, and Delete removes
        /// that object from RowSource. Example: three objects, one absent from the list, one Update
        /// and one Delete, give two matches and a single Refresh at the end rather than one Refresh
        /// per object.
        /// </summary>
        private void DBMessagesService_AfterObjectChanges(object sender, AfterDBObjectActionEventArgs e)
        {
            // Drops notifications whenever ExternalEvents is false, whatever is still subscribed.
            if (!ExternalEvents) return;
            if (RowSource == null) return;
            bool changes = false;
            foreach (DBObjectActionObject obj in e.Objects)
            {
                ObjectBase objBase = obj.Object as ObjectBase;
                if (objBase != null)
                {
                    ObjectBase gridObj = RowSource.FindByObjectId(objBase.ObjectId) as ObjectBase;
                    if (gridObj != null)
                    {
                        if (obj.Action == DBObjectAction.Update)
                        {
                            gridObj.CopyDataFields(objBase, CopyFieldsMode.Clone);
                        }
                        if (obj.Action == DBObjectAction.Delete)
                        {
                            RowSource.Remove(gridObj);
                        }
                        // A match with any other action also counts as a change and triggers the
                        // final Refresh.
                        changes = true;
                    }
                }
            }
            if (changes) Refresh();
        }

        private void Instance_AfterObjectChanges(object sender, AfterObjectChangesEventArgs e)
        {

        }

        bool plainGrid = false;

        public bool PlainGrid
        {
            get { return plainGrid; }
            set { plainGrid = value; }
        }

        bool isLoading = false;

        /// <summary>
        /// True while the base reports loading or the local isLoading flag is set.
        /// </summary>
        public override bool IsLoading
        {
            get
            {
                return base.IsLoading || isLoading;
            }
        }

        /// <summary>
        /// Only in AsyncMode, it computes cells for every row index in parallel, so tags exist
        /// before the grid asks for them; otherwise cells are computed lazily when the grid
        /// requests them.
        /// </summary>
        protected virtual void RefreshMainData()
        {
            if (AsyncMode)
            {
                if (RowSource != null)
                    Parallel.For(0, RowSource.Count, RefreshMainData);
            }
        }

        /// <summary>
        /// Runs once per row index: each sorted column gets event args with a null row and this
        /// index as the list-source index, so GetCellData reads the object from RowSource[index].
        /// Only columns in SortedColumns are precomputed.
        /// </summary>
        private void RefreshMainData(int index)
        {
            GridColumnReadOnlyCollection columnCollection = ColumnView.SortedColumns;
            foreach (GridColumn column in columnCollection)
            {
                CustomColumnDataEventArgs args = new CustomColumnDataEventArgs(column, index, null, true);
                GetCellData(args);
            }
        }

        bool asyncMode = false;

        /// <summary>
        /// Rebuilds the grid and keeps the user's view. The steps are: return at once when disposed
        /// or disposing, save the view state (only when a list is bound), reset tags, run the base
        /// rebuild, pick the banded layout from the filter, create columns, prefill data, bind the
        /// list, refresh, and restore the view state. BeginSelection and EndSelection bracket the
        /// whole sequence.
        /// </summary>
        public override void UpdateTree()
        {
            if (IsDisposed || Disposing) return;
            RefreshHelper helper = new RefreshHelper(this, CurrentView as GridView, true, true, true, true);
            if (ColumnView != null) ColumnView.BeginSelection();
            if (RowSource != null) helper.SaveViewInfo();
            // GetCellData serves any CellTag it finds in RowTags without recomputing it, so tags
            // are reset here, before columns and data are rebuilt.
            ResetTags();
            base.UpdateTree();
            Dictionary<Guid, ObjectBase> aggregateds = new Dictionary<Guid, ObjectBase>();
            Dictionary<Guid, List<ObjectBase>> subRowGuides = new Dictionary<Guid, List<ObjectBase>>();
            if (Filter != null)
            {
                // Groups in the filter or more than one level switch to a banded main view, which
                // can replace CurrentView; that is why the helper's View is set again before the
                // state is restored.
                SetBandedMainView(Filter.HasGroups, Filter.LevelsCount > 1);
            }
            BeginUpdate();
            if (ColumnView != null)
            {
                LockSelected();
                BeginUpdate();
                if (RowSource != null)
                {
                    // BeginInit and EndInit wrap column creation only before the first binding,
                    // while DataSource is still null.
                    if (DataSource == null) ((DevExpress.XtraEditors.Container.EditorContainer)this).BeginInit();

                    CreateColumns();
                    if (DataSource == null) ((DevExpress.XtraEditors.Container.EditorContainer)this).EndInit();

                }
                // Runs before DataSource is assigned so that, in AsyncMode, cached tags are ready
                // when the grid first requests unbound values.
                RefreshMainData();
                DataSource = RowSource;
                EndUpdate();
                UnLockSelected();
            }
            EndUpdate();
            // Re-requests data after the outer EndUpdate, so unbound cells are filled from the
            // freshly reset tags.
            if (DataSource != null && ColumnView != null) ColumnView.RefreshData();
            BeginUpdate();
            if (RowSource != null)
            {
                // Restores the saved layout into the view that is current now, which may be a new
                // banded view.
                helper.View = CurrentView as GridView;
                helper.LoadViewInfo();
            }
            EndUpdate();


            if (ColumnView != null) ColumnView.EndSelection();
        }



        /// <summary>
        /// Ignores events without a column, lets the base handle the event first, and supplies a
        /// value only when a list is bound.
        /// </summary>
        protected override void CustomUnboundColumnData(CustomColumnDataEventArgs e)
        {
            if (e.Column == null) return;
            base.CustomUnboundColumnData(e);
            if (RowSource == null) return;
            e.Value = GetCellData(e);
            return;


        }

        /// <summary>
        /// Finds the object from e.Row, or from RowSource[e.ListSourceRowIndex] when the row is
        /// null, and looks up RowTags[ObjectId].CellTags[FieldName]. A hit returns the cached
        /// value; a miss calls GetData, which stores a new tag. Example: the first request for an
        /// object's "Name" field reads the property; later requests return the stored value until
        /// tags are reset. The cache key is the column's FieldName, while GetData looks properties
        /// up by the column's Name.
        /// </summary>
        private object GetCellData(CustomColumnDataEventArgs e)
        {
            DBObject dbObj = e.Row as DBObject;
            if (dbObj == null) dbObj = RowSource[e.ListSourceRowIndex];
            CellTag cellTag = null;
            RowTag rowTag = null;
            string columnName = e.Column.Name;
            string fieldName = e.Column.FieldName;
            if (dbObj != null)
            {
                if (RowTags.ContainsKey(dbObj.ObjectId))
                {
                    rowTag = RowTags[dbObj.ObjectId];
                }
            }
            if (rowTag != null)
            {

                if (rowTag.CellTags.ContainsKey(fieldName)) cellTag = rowTag.CellTags[fieldName];
            }
            object data = null;
            if (cellTag != null)
                return cellTag.Value;
            if (columnName.Contains("SkladOstatok"))
            {

            }
            Tuple<Guid, string, CellTag> dat = GetData(e);
            return dat.Item3.Value;
        }

        /// <summary>
        /// Signature that lets GetData run through BeginInvoke; the returned id and field name let
        /// DataLoaded store the tag in the right place.
        /// </summary>
        delegate Tuple<Guid, string, CellTag> GetDataDelegate(CustomColumnDataEventArgs e);

        public bool AsyncMode
        {
            get => asyncMode;
            set => asyncMode = value;
        }

        /// <summary>
        /// Starts GetData on a thread-pool thread, and DataLoaded receives the result when it
        /// finishes.
        /// </summary>
        private void GetDataAsync(CustomColumnDataEventArgs e)
        {
            GetDataDelegate dG = new GetDataDelegate(GetData);
            dG.BeginInvoke(e, DataLoaded, null);

        }
        /// <summary>
        /// Computes one cell and records it as a new CellTag. It resolves the object, looks up its
        /// property descriptor (following a two-part path when the column's Prop has a SecondName),
        /// reads the value and display text, and sets colour and style flags. Service columns get
        /// images or states from the row tag instead. Subscribers then see the tag through
        /// OnGetCellTagEvent.
        /// </summary>
        private Tuple<Guid, string, CellTag> GetData(CustomColumnDataEventArgs e)
        {
            if (Visible)
            {

            }
            DBObject dbObj = e.Row as DBObject;
            if (dbObj == null) dbObj = RowSource[e.ListSourceRowIndex];
            CellTag cellTag = null;
            RowTag rowTag = null;
            string columnName = e.Column.Name;
            Prop prop = e.Column.Tag as Prop;
            string fieldName = e.Column.FieldName;
            object data = null;
            if (dbObj != null)
            {
                if (RowTags.ContainsKey(dbObj.ObjectId))
                {
                    rowTag = RowTags[dbObj.ObjectId];
                }


                // A row with no cached tag gets one from CreateRowTag.
                if (rowTag == null)
                {
                    rowTag = CreateRowTag(dbObj);
                }
            }
            if (rowTag != null)
            {
                // A fresh CellTag replaces any earlier tag for this field, so repeated calls
                // overwrite rather than merge.
                cellTag = new CellTag { ColumnName = fieldName };
                rowTag.CellTags[fieldName] = cellTag;
            }

            // The three service columns skip the property lookup; their values are read from the
            // row tag further down.
            if (columnName != "_RowImage" && columnName != "_State" && columnName != "_Check")
            {
                try
                {





                    // The manager gets first access to the object and the new tag; any exception
                    // it throws is swallowed, so the cell is still computed.
                    DataGridManager.Instance.OnNeedCellData(new NeedCellDataEventArgs(dbObj, cellTag, null));



                }
                catch { }
                IVisualElementWithProperties visiblePropDBObj = null;
                visiblePropDBObj = dbObj as IVisualElementWithProperties;
                // A non-empty SecondName means a two-step path: the FirstName property of the row
                // yields a nested DBObject, and SecondName is read from that object. For example,
                // FirstName "Owner" with SecondName "Caption" reads the owner object, then its
                // Caption. If FirstName has no descriptor, SecondName is looked up on the row
                // itself.
                if (prop.SecondName != "")
                {
                    columnName = prop.SecondName;
                    PropertyDescriptor descr = visiblePropDBObj.GetDescriptor(prop.FirstName);
                    if (descr != null)
                    {
                        dbObj = descr.GetValue(dbObj) as DBObject;
                        visiblePropDBObj = dbObj as IVisualElementWithProperties;

                    }

                }

                PropertyDescriptor propDescr = null;
                if (dbObj != null)
                {
                    // The descriptor is fetched while DisableEditing mirrors the column's
                    // AllowEdit; the object's own setting is restored right after.
                    bool isDisableEditing = dbObj.DisableEditing;
                    dbObj.DisableEditing = !e.Column.OptionsColumn.AllowEdit;
                    propDescr = visiblePropDBObj.GetDescriptor(columnName);
                    dbObj.DisableEditing = isDisableEditing;
                }

                // Records the object that was actually read, which is the nested object when the
                // two-step path was followed.
                cellTag.Object = dbObj;
                if (propDescr != null)
                {

                    cellTag.PropertyDescriptor = propDescr;

                    object value;
                    IElementWithProperties elObj = dbObj as IElementWithProperties;
                    string displayValue = null;
                    if (elObj != null)
                    {
                        if (columnName == "Izdelie")
                        {

                        }
                        // When the element supplies a caption, it becomes the display text and the
                        // value is wrapped in a CellTagObject instead of being read from the
                        // descriptor.
                        displayValue = elObj.GetPropertyCaption(columnName);
                        PropertyFlags propFlags = elObj.GetPropertyFlags(columnName);
                        // Changed properties get a light yellow background; required read-only
                        // properties are made bold, keeping any font style already set.
                        if (propFlags.HasFlag(PropertyFlags.Changed))
                        {
                            cellTag.BackColor = Color.LightYellow;
                        }
                        if (propFlags.HasFlag(PropertyFlags.Require) && propFlags.HasFlag(PropertyFlags.ReadOnly))
                        {
                            if (cellTag.FontStyle.HasValue) cellTag.FontStyle = cellTag.FontStyle.Value | FontStyle.Bold;
                            else cellTag.FontStyle = FontStyle.Bold;

                        }
                    }

                    if (displayValue != null)
                        value = new CellTagObject(cellTag, displayValue);
                    else
                    {
                        // An exception from the property getter leaves the cell value null.
                        try
                        {
                            value = propDescr.GetValue(dbObj);
                        }
                        catch { value = null; }
                    }
                    // The minimum date value stands for "no date" and is shown as an empty cell.
                    if (value is DateTime && (DateTime)value == IxsafenDateTime.MinValue)
                        value = null;

                    // In debug mode with ShowGuids on, an empty link cell shows the raw Guid of
                    // the link when one is set.
                    if (value == null && elObj != null)
                    {
                        if (ApplicationOptions.DebugMode && Options.Instance.ViewOptions.ShowGuids)
                        {
                            Guid linkValue = elObj.GetLinkValue(columnName);
                            if (linkValue != Guid.Empty)
                                value = linkValue;
                        }
                    }

                    // The cell value keeps the unconverted object; only the display text goes
                    // through the converter.
                    data = value;
                    // Converts with a context carrying the object and descriptor and with the
                    // current culture, so conversions depending on either behave as in editors.
                    TypeConverter conv = propDescr.Converter;
                    if (conv != null)
                        value = conv.ConvertTo(new DataGrid.Editor.GridEditorDescriptorContext(dbObj, propDescr), System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                    // A caption takes priority over the converted value for display.
                    if (displayValue == null && value != null) cellTag.DisplayText = value.ToString();
                    else cellTag.DisplayText = displayValue;
                    // Masks the display text with one asterisk per character; for example, a
                    // six-character value shows as "******".
                    if (columnName == "Password" && cellTag.DisplayText != null)
                    {
                        cellTag.DisplayText = new String('*', cellTag.DisplayText.Length);
                    }

                }
                else
                {
                    // Without a descriptor the cell value becomes an empty string.
                    if (data == null) data = "";
                }
            }
            // The row image comes from the row tag's chapter first. Otherwise an ObjectBase with a
            // Chapter uses its SubChapter when set, else that Chapter, and a Link takes its child
            // row's chapter. The chapter is also kept in the tag.
            if (columnName == "_RowImage" && rowTag != null)
            {
                BaseChapter ch = rowTag.Chapter;
                if (ch == null)
                {
                    if (dbObj is ObjectBase && (dbObj as ObjectBase).Chapter != null)
                    {
                        if ((dbObj as ObjectBase).SubChapter != null)
                        {
                            ch = (dbObj as ObjectBase).SubChapter;
                        }
                        else
                        {
                            ch = (dbObj as ObjectBase).Chapter;
                        }
                    }
                    if (dbObj is Link)
                    {
                        ch = (dbObj as Link).ChildRow.Chapter;

                    }
                }
                if (ch != null && ch.Image != null)
                {
                    data = ch.Image;
                    cellTag.Tag = ch;
                }
            }

            if (columnName == "_State")
            {
                if (rowTag != null)
                {
                    data = rowTag.StateImage;
                }
            }

            if (columnName == "_Check")
            {
                if (rowTag != null)
                {
                    data = rowTag.CheckedState;
                }
            }
            // This value is what GetCellData returns now and serves from the cache afterwards.
            cellTag.Value = data;
            if (dbObj != null)
            {
                // Subscribers can still adjust the finished tag before it is returned.
                OnGetCellTagEvent(new CellTagEventArgs(dbObj, rowTag, cellTag));
                return new Tuple<Guid, string, CellTag>(dbObj.ObjectId, fieldName, cellTag);
            }
            else
                return new Tuple<Guid, string, CellTag>(Guid.Empty, fieldName, cellTag);
        }

        /// <summary>
        /// Gets the original delegate back from the AsyncResult and calls EndInvoke, which rethrows
        /// any exception from GetData, then stores the tag. A RowTags entry must already exist for
        /// the returned id, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void DataLoaded(IAsyncResult r)
        {
            GetDataDelegate d = ((r as AsyncResult).AsyncDelegate as GetDataDelegate);
            Tuple<Guid, string, CellTag> res = d.EndInvoke(r);
            RowTags[res.Item1].CellTags[res.Item2] = res.Item3;
        }

        /// <summary>
        /// Marshals LayoutChanged onto the UI thread when called from another thread.
        /// </summary>
        private void UpdateGrid()
        {
            if (InvokeRequired)
                Invoke(new MethodInvoker(() =>
                {
                    ColumnView.LayoutChanged();
                }));
            else
                ColumnView.LayoutChanged();
        }






        private IxsafenToolWindow ParentWindow
        {
            get
            {
                // Walks up the parent chain to the nearest IxsafenToolWindow ancestor, or returns
                // null if there is none.
                Control parent = this.Parent;
                while (parent != null && !(parent is IxsafenToolWindow)) parent = parent.Parent;
                return parent as IxsafenToolWindow;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (ParentWindow != null)
            {

            }
        }





        /// <summary>
        /// Detaches from the static service event so that it no longer refers to this grid.
        /// Clearing RowSource goes through the setter, and the UpdateTree it triggers returns early
        /// because it checks IsDisposed and Disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            DBMessagesService.AfterObjectChanges -= new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
            LockSelected();
            if (RowSource != null) RowSource.StructureChanged -= new EventHandler(RowSource_StructureChanged);
            RowSource = null;
        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!Visible)
            {
                return;
            }

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs ev)
        {

            base.OnMouseDown(ev);
        }



        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

        }

        /// <summary>
        /// The Link effect is set before the base call, so base handling can still override it.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            drgevent.Effect = DragDropEffects.Link;

            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// The first selected object, or null when nothing is selected. Assigning null clears the
        /// selection, because the Selected setter skips null entries.
        /// </summary>
        public DBObject SelectedObject
        {

            get
            {
                DBObjectList list = Selected;
                if (list.Count > 0) return list[0];
                else return null;
            }
            set
            {
                DBObjectList list = new DBObjectList();
                list.Add(value);
                Selected = list;
            }
        }

        /// <summary>
        /// Negative handles are group rows; returns the group value of the first one in the
        /// selection, for example the value of handle -1 for the selection [-1, 3]. Returns null
        /// when no group row is selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SelectedGroupValue
        {
            get
            {
                int[] sel = GetSelectedRows();
                if (sel != null)
                {
                    foreach (int iselect in sel)
                    {
                        if (iselect < 0)
                        {
                            return (ColumnView as GridView).GetGroupRowValue(iselect);
                        }
                    }

                }
                return null;
            }
        }

        /// <summary>
        /// Data rows in current view order; DataRowCount excludes group rows, and entries that are
        /// not DBObjects are skipped.
        /// </summary>
        public DBObjectList ViewRowSource
        {
            get
            {
                DBObjectList sel = new DBObjectList();
                for (int i = 0; i < ColumnView.DataRowCount; i++)
                {
                    DBObject row = ColumnView.GetRow(i) as DBObject;
                    if (row != null)
                        sel.Add(row);

                }
                return sel;
            }
        }

        /// <summary>
        /// Filters the base's CheckedObjects down to DBObjects; the setter hands the list over as
        /// an array.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Checked
        {
            get
            {
                DBObjectList sel = new DBObjectList();
                object[] checkeds = CheckedObjects;
                foreach (object c in checkeds)
                {
                    if (c is DBObject)
                        sel.Add(c as DBObject);
                }
                return sel;
            }
            set
            {
                object[] checkeds = value.ToArray();
                CheckedObjects = checkeds;
            }
        }

        /// <summary>
        /// Checked rows take priority over the selection; the Checked list is built twice when it
        /// is non-empty.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList SelectedChecked
        {
            get
            {
                if (Checked.Count > 0)
                {
                    return Checked;
                }
                else
                {
                    return Selected;
                }
            }
        }

        /// <summary>
        /// Casts the column view to GridView and returns its data row count.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int VisibleObjectsCount
        {
            get
            {
                return ((ColumnView as GridView).DataRowCount);
            }

        }

        /// <summary>
        /// Walks visible positions until GetVisibleRowHandle returns InvalidRowHandle. Group rows
        /// yield no object and are skipped, and rows inside collapsed groups are never reached.
        /// Returns an empty list while RowSource is null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList VisibleObjects
        {
            get
            {
                DBObjectList VO = new DBObjectList();
                if (RowSource != null)
                {
                    int position = 0;
                    int handle = ColumnView.GetVisibleRowHandle(position);
                    while (handle != GridControl.InvalidRowHandle)
                    {
                        DBObject row = ColumnView.GetRow(handle) as DBObject;
                        if (row != null)
                            VO.Add(row);
                        position = ColumnView.GetNextVisibleRow(position);
                        handle = ColumnView.GetVisibleRowHandle(position);
                    }
                }
                return VO;
            }

        }

        /// <summary>
        /// Getter: maps selected data-row handles (0 and above) to objects; group handles (below 0)
        /// add no objects. Setter: drops null entries, so a null or all-null list clears the
        /// selection, and releases the selection lock in finally even if SetSelection throws.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DBObjectList Selected
        {
            get
            {
                DBObjectList selected = new DBObjectList();
                if (RowSource != null)
                {
                    int[] sel = GetSelectedRows();
                    if (sel != null)
                    {
                        foreach (int iselect in sel)
                        {
                            if (iselect >= 0)
                            {

                                DBObject row = ColumnView.GetRow(iselect) as DBObject;
                                if (row != null)
                                    selected.Add(row);
                            }
                            else
                            {
                                object prns = SelectedGroupValue;

                            }

                        }
                    }
                }
                return selected;
            }

            set
            {
                bool error = false;
                LockSelected();
                try
                {
                    List<object> preSel = new List<object>();

                    if (value != null)
                    {
                        for (int i = 0; i < value.Count; i++)
                        {
                            if (value[i] == null)
                                continue;
                            preSel.Add(value[i]);
                        }
                    }

                    SetSelection(ColumnView, preSel.ToArray());


                }
                finally
                {
                    UnLockSelected();

                }
            }
        }

        /// <summary>
        /// Tells the base which filter class this grid uses.
        /// </summary>
        public override Type FilterType
        {
            get { return typeof(ObjectColumnFilter); }
        }

        public override string FilterName
        {
            get
            {
                // An explicitly set name wins. Otherwise the name is the ChapterType plus
                // "_DataGrid", taken from the first row when it has one, else from Chapter. The result is an
                // empty string when neither supplies a type.
                if (base.FilterName != string.Empty && base.FilterName != null) return base.FilterName;
                else
                {
                    DBObject obj = null; ;
                    if (RowSource != null && RowSource.Count > 0 && RowSource[0] is IChapterType) obj = RowSource[0];
                    else
                    {
                        if (Chapter != null) obj = Chapter;
                    }
                    if (obj != null)
                    {
                        if (obj is IChapterType)
                        {
                            return (obj as IChapterType).ChapterType + "_DataGrid";
                        }
                    }
                    return "";
                }
            }
            set { base.FilterName = value; }
        }




        /// <summary>
        /// The first row when the list has any rows, otherwise Chapter; unlike FilterName, the
        /// first row is used here even when it is not an IChapterType.
        /// </summary>
        public override DBObject FilterObject
        {
            get
            {
                DBObject obj = Chapter;
                if (RowSource != null && RowSource.Count > 0) obj = RowSource[0];
                return obj;
            }

        }


        public override SelectType SelectType
        {
            get
            {
                return SelectType.Object;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }

        /// <summary>
        /// Saves the selection as ObjectIds, so it can be restored after the list is rebuilt or
        /// replaced.
        /// </summary>
        public List<Guid> SaveSelection()
        {
            List<Guid> ids = new List<Guid>();
            foreach (DBObject obj in Selected)
            {
                ids.Add(obj.ObjectId);
            }
            return ids;
        }

        /// <summary>
        /// Looks each id up in the current RowSource, which must not be null, and drops ids that
        /// are no longer present. Example: saved [A, B] with B since removed restores a selection
        /// of A alone.
        /// </summary>
        public void RestoreSelection(List<Guid> save)
        {
            DBObjectList ids = new DBObjectList();
            foreach (Guid id in save)
            {
                DBObject obj = RowSource.FindByObjectId(id);
                if (obj != null)
                    ids.Add(obj);
            }
            Selected = ids;
        }

        protected override void OnGetCellTagEvent(CellTagEventArgs e)
        {
            base.OnGetCellTagEvent(e);
        }

        /// <summary>
        /// For a Row whose element has a status schema, the row background takes the colour of its
        /// status row; a colour of 0 leaves the background unchanged. The active part must contain
        /// the status chapter for the lookup to work.
        /// </summary>
        protected override void OnGetAllRowTagEvent(CellTagEventArgs e)
        {
            base.OnGetAllRowTagEvent(e);
            Row row = e.Object as Row;
            if (row != null)
            {
                ChapterElement rowElement = row.ChapterElement;
                if (rowElement.StatusSchema != null)
                {
                    Guid statusId = row.GetLinkValue("Status");
                    StatusRow rowStatus = (Part.ActivePart.FindChapter(GuidHelper.Status) as StatusChapter).GetStatusRow(statusId);
                    if (rowStatus != null)
                        if (rowStatus.Color != 0)
                            e.RowTag.BackColor = Color.FromArgb(rowStatus.Color);
                }
            }
        }

        /// <summary>
        /// Builds a map from a fixed key to an icon with a tooltip for each state of the object:
        /// applied document, status, attached documents, base or copy version, lock, parent, and
        /// the deleted, fixed, imported, delete-marked and hidden flags. Dictionary.Add throws on a
        /// repeated key, so each key must come up at most once for one object. A null object gives
        /// an empty map.
        /// </summary>
        public static Dictionary<string, SubRowTag> GetRowTags(ObjectBase objBase)
        {

            Dictionary<string, SubRowTag> subRowTags = new Dictionary<string, SubRowTag>();
            string status = "";
            if (objBase != null)
            {
                if (objBase is Row)
                {
                    ChapterElement el = (objBase as Row).ChapterElement;
                    if (el != null)
                    {
                        // Only elements flagged Commitable that have an ItemApplied property get
                        // the applied or not-applied icon; the property value must be a non-null
                        // bool for the cast.
                        if (FlagsEditor.FlagExist(el.ChapterElementFlags, ChapterElementFlagsEnum.Commitable))
                        {
                            if (el.Properties["ItemApplied"] != null)
                            {
                                bool commited = (bool)(objBase as Row)["ItemApplied"];
                                if (commited)
                                    subRowTags.Add("DocCommited", new SubRowTag(IxsafenIcons.DocCommited, "Документ применен"));
                                else
                                    subRowTags.Add("DocCommited", new SubRowTag(IxsafenIcons.DocNonCommited, "Документ не применен"));
                            }
                        }
                    }
                    if (objBase is StatusRow)
                    {
                        subRowTags.Add("Status." + (objBase as StatusRow).Name, new SubRowTag((objBase as StatusRow).StatusImage as Image, objBase.Caption));

                    }
                    if (el != null && el.Properties["HasDocs"] != null)
                    {
                        bool hasDocs = (bool)(objBase as Row)["HasDocs"];
                        if (hasDocs)
                        {
                            subRowTags.Add("HasDocs", new SubRowTag(IxsafenIcons.Attach, "Прикреплены документы"));
                        }
                    }
                    // A status icon is added only when the status row exists and its StatusImage
                    // is an Image.
                    if (el != null && el.Properties["Status"] != null)
                    {
                        Guid statusId = (objBase as IElementWithProperties).GetLinkValue("Status");
                        StatusRow rowStatus = (Part.ActivePart.FindChapter(GuidHelper.Status) as StatusChapter).GetStatusRow(statusId);
                        if (rowStatus != null)
                            if (rowStatus.StatusImage is Image) subRowTags.Add("Status." + rowStatus.Name, new SubRowTag(rowStatus.StatusImage as Image, rowStatus.Caption));

                    }
                }
                // Base versions get their icon only when versionable; clones always get theirs.
                if (objBase.Version == VersionType.Base && objBase.Versionable)
                {
                    subRowTags.Add("BaseVersion", new SubRowTag(IxsafenIcons.BaseVersion, "Базовая версия"));
                }
                if (objBase.Version == VersionType.Clone)
                {
                    subRowTags.Add("CloneVersion", new SubRowTag(IxsafenIcons.CloneVersion, "Копия"));
                }

                // Locked holds a user id, and any non-zero id marks the object as locked; the
                // user's caption is added to the tooltip when that user is found.
                if (objBase.Locked != 0)
                {
                    status = "Заблокирован";
                    User user = DataSchema.Instance.AllUsers.FindById(objBase.Locked) as User;
                    if (user != null) status += " пользователем " + user.Caption;
                    subRowTags.Add("Locked", new SubRowTag(IxsafenIcons.Locked, status));
                }
                // The owner icon appears only in debug mode.
                if (objBase.ParentObjId != 0 && ApplicationOptions.DebugMode)
                {
                    subRowTags.Add("HaveParentObject", new SubRowTag(IxsafenIcons.HaveParentObject, "Принадлежит объекту"));
                }
                if (objBase.ParentId != Guid.Empty)
                {
                    subRowTags.Add("HaveParent", new SubRowTag(IxsafenIcons.HaveParent, "Имеет родителя"));

                }
                if (objBase.FlagExist(ObjectFlags.deleted))
                {
                    subRowTags.Add("Replaced", new SubRowTag(IxsafenIcons.Replaced, "Заменён"));

                }
                if (objBase.FlagExist(ObjectFlags.isfixed))
                {
                    subRowTags.Add("Fixed", new SubRowTag(IxsafenIcons.Fixed, "Зафиксирован"));
                }

                if (objBase.FlagExist(ObjectFlags.imported))
                {
                    subRowTags.Add("Imported", new SubRowTag(IxsafenIcons.Imported, "Импортирован"));
                }
                if (objBase.FlagExist(ObjectFlags.Delete))
                    subRowTags.Add("MarkDeleted", new SubRowTag(IxsafenIcons.MarkDeleted, "Объект помечен на удаление"));
                if (objBase.FlagExist(ObjectFlags.hidden))
                    subRowTags.Add("Hidded", new SubRowTag(IxsafenIcons.ObjectHidded, "Объект скрыт"));

            }
            return subRowTags;
        }

        /// <summary>
        /// Objects that are not ObjectBase reach the static method as null and therefore get an
        /// empty map.
        /// </summary>
        protected override Dictionary<string, SubRowTag> GetRowTags(DBObject obj)
        {

            Dictionary<string, SubRowTag> subRowTags = new Dictionary<string, SubRowTag>();

            ObjectBase objBase = obj as ObjectBase;
            return GetRowTags(objBase);
        }
    }

}
