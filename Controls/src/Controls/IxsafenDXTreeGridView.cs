using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Service;
using Calculation.Controls.DataGrid.Editor;
using Calculation.Controls.Interfaces;
using Calculation.Controls.Dialogs;
using Controls.Filters;
using DevExpress.Data;
using DevExpress.Export;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Preview;
using Service;
using ContentAlignment = System.Drawing.ContentAlignment;
using DataGridViewAutoSizeColumnMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode;
using DataGridViewCellPaintingEventArgs = System.Windows.Forms.DataGridViewCellPaintingEventArgs;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewColumnEventArgs = System.Windows.Forms.DataGridViewColumnEventArgs;

namespace Calculation.Controls
{
    /// <summary>
    /// Views registered through AddView share this control's handlers, so handlers read rows and
    /// tags through the sending view or CurrentView, while column, selection and option properties
    /// act on the main view (ColumnView).
    /// </summary>
    public class IxsafenDXTreeGridView : DevExpress.XtraGrid.GridControl
    {
        /// <summary>
        /// Backing field for MultiSelectionEditingHelper; only the property setter should replace
        /// it, because the setter disposes the previous helper.
        /// </summary>
        MultiSelectionEditingHelper multiSelectionEditingHelper;
        DevExpress.XtraGrid.Views.Grid.GridView gridView1;

        /// <summary>
        /// Formatter handed to the footer and group summary items built in CreateColumns. Through
        /// GetFormat it is consulted for each formatted argument, turns TimeSpan totals into
        /// hours:minutes and passes everything else through Convert.ToString, ignoring the format
        /// string.
        /// </summary>
        public class MyFormat : IFormatProvider, ICustomFormatter
        {
            #region IFormatProvider Members

            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                // Default result for any non-TimeSpan argument; Convert.ToString gives an empty
                // string for null.
                string s = Convert.ToString(arg);

                if (arg is TimeSpan)
                {
                    // Hours come from TotalHours truncated by the int cast, so days fold into
                    // hours instead of wrapping at 24. Example: 1 day 2 h 5 min 40 s has
                    // TotalHours about 26.09, giving "26:05"; seconds are dropped. D2 only pads,
                    // so 125 hours prints as 125.
                    s = String.Format("{0:D2}:{1:D2}", (int)((TimeSpan)arg).TotalHours, ((TimeSpan)arg).Minutes);
                }

                return s;
            }

            /// <summary>
            /// Answering only requests for ICustomFormatter with this instance is what makes
            /// String.Format route each argument through Format above; any other format type gets
            /// null and default formatting.
            /// </summary>
            public object GetFormat(Type formatType)
            {
                if (formatType == typeof(ICustomFormatter))
                    return this;
                return null;
            }

            #endregion
        }

        /// <summary>
        /// Views registered by AddView, keyed by view Name; a new view with an existing name
        /// replaces and disposes the old one. CreateColumns rebuilds columns on each entry, and
        /// Dispose detaches handlers from each entry.
        /// </summary>
        System.Collections.Generic.Dictionary<string, DevExpress.XtraGrid.Views.Base.ColumnView> views = new Dictionary<string, DevExpress.XtraGrid.Views.Base.ColumnView>();

        /// <summary>
        /// Property types keyed by Prop.ToString(), shared by all grids in the process. GetProps
        /// fills it and CreateColumns reads it to choose each column's unbound type and filter
        /// mode, so one grid loading a chapter with replace set changes what later grids see.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, Database.PropertyType> PropTypes = new Dictionary<string, Database.PropertyType>();

        /// <summary>
        /// Pixel width given to a filter column that has no saved entry in the filter's
        /// ColumnsWidths; such a column is also made fixed width.
        /// </summary>
        public static int DefaultColumnWidth = 150;

        #region MultiSelectionEditor

        /// <summary>
        /// Editor that received the EditValueChanging handler in ShownEditor; HiddenEditor uses it
        /// to detach that handler, so an editor shown again does not collect a second subscription.
        /// </summary>
        DevExpress.XtraEditors.BaseEdit lastActiveEditor = null;

        /// <summary>
        /// Row under the pointer when a mouse button went down; MouseMove selects from here to the
        /// current row. -1 means no drag, and MouseUp resets it.
        /// </summary>
        private int StartRowHandle = -1;
        /// <summary>
        /// Last row reached during a drag, kept so the range is reselected only when the pointer
        /// enters a different row, not on each mouse move.
        /// </summary>
        private int CurrentRowHandle = -1;

        #endregion

        /// <summary>
        /// True while ExportToXLS or Print runs. RowCellStyle then styles selected cells and rows
        /// from their tags as well, so the output shows tag colors instead of selection colors.
        /// </summary>
        bool printing = false;

        /// <summary>
        /// Row tags keyed by DBObject.ObjectId. CreateRowTag adds, GetRowTag only reads and never
        /// creates, RefreshRow and RefreshCurrentRow remove one entry and ResetTags clears all;
        /// losing an entry also loses its CheckedState.
        /// </summary>
        protected ConcurrentDictionary<Guid, RowTag> RowTags = new ConcurrentDictionary<Guid, RowTag>();

        /// <summary>
        /// Nesting depth of BeginInit/EndInit calls on this control.
        /// </summary>
        int initCount = 0;

        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate calls on this control.
        /// </summary>
        int updateCount = 0;

        public IxsafenDXTreeGridView()
            : base()
        {
            // The caption dictionaries are static, so only the first instance created outside the
            // designer fills them here; later instances skip the call and keep CurrentPropCaptions
            // null until UpdateTree runs, which GetPropCaption tolerates.
            if (AllPropCaptions == null && !DesignMode)
                UpdatePropsCaptions();

            // Installs a plain GridView named "MainView" through AddView, so ColumnView, GridView
            // and the option setters have a view to work on once construction ends.
            SetBandedMainView(false, false);

            // Each instance owns a controller; GetActiveObjectInfo computes the tooltip for the
            // cell under the pointer on demand.
            toolTipController = new DevExpress.Utils.ToolTipController();
            this.ToolTipController = toolTipController;
            toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(toolTipController_GetActiveObjectInfo);
        }

        #region RepositaryItems
        Dictionary<string, RepositoryItem> repositaryItems = null;
        #endregion

        /// <summary>
        /// Attached to the shared date-and-time editor: double-clicking an empty value fills in
        /// IxsafenDateTime.CurrentTime; a value already present is left unchanged.
        /// </summary>
        private void dateTimeEdit_DoubleClick(object sender, EventArgs e)
        {
            if (this.CurrentView.ActiveEditor.EditValue == null)
                this.CurrentView.ActiveEditor.EditValue = IxsafenDateTime.CurrentTime;
        }

        /// <summary>
        /// Attached to the shared check editor: posting at once writes the toggled value to the
        /// row, so CellValueChanged and the unbound set path run without the user leaving the cell.
        /// </summary>
        private void checkEdit_EditValueChanged(object sender, EventArgs e)
        {
            this.CurrentView.PostEditor();
        }

        /// <summary>
        /// Selected row handles in the order they were selected, kept by OnSelectionChanged while
        /// SelectionInOrder is on; GetSelectedRows returns it instead of the view's own list so
        /// callers see selection order.
        /// </summary>
        List<int> lastSelectionList = new List<int>();

        /// <summary>
        /// Default AllowEdit for columns built by CreateColumns when their Prop gives no EnableEdit
        /// value.
        /// </summary>
        bool enableEditing = true;

        /// <summary>
        /// Drives the main view's group panel; read by SetBandedMainView and the EnableGroup
        /// setter.
        /// </summary>
        bool enableGroup = true;

        /// <summary>
        /// Makes the main view a GridView, BandedGridView or AdvBandedGridView, replacing it only
        /// when the current main view has another type or another name. Each replacement is named
        /// "MainView", so AddView's dictionary entry of that name is unhooked, removed and disposed
        /// before the new view takes its place.
        /// </summary>
        protected void SetBandedMainView(bool banded, bool advBanded)
        {
            if (banded)
            {
                if (advBanded)
                {
                    // AdvBandedGridView is the most derived of the three layouts, so an is test is
                    // enough here.
                    if (!(this.ColumnView is AdvBandedGridView) || this.ColumnView.Name != "MainView")
                    {
                        AdvBandedGridView advBandedGridView = new AdvBandedGridView(this);
                        advBandedGridView.Name = "MainView";
                        AddView(advBandedGridView, true, "", false);
                    }
                }
                else
                {
                    // Exact type comparison instead of is: AdvBandedGridView derives from
                    // BandedGridView, which derives from GridView, so an is test would accept an
                    // advanced banded view and never switch it back to a plain banded one.
                    if (this.ColumnView?.GetType() != typeof(BandedGridView) || this.ColumnView.Name != "MainView")
                    {
                        BandedGridView view = new BandedGridView(this);
                        view.Name = "MainView";
                        AddView(view, true, "", false);
                    }
                }
            }
            else
            {
                // Same exact check for the plain layout; an is test would treat either banded view
                // as already being a GridView.
                if (this.ColumnView?.GetType() != typeof(DevExpress.XtraGrid.Views.Grid.GridView) || this.ColumnView.Name != "MainView")
                {
                    DevExpress.XtraGrid.Views.Grid.GridView gridView = new DevExpress.XtraGrid.Views.Grid.GridView(this);
                    gridView.Name = "MainView";
                    AddView(gridView, true, "", false);
                }
            }


            // All three layouts derive from GridView, so these common options apply whichever view
            // was just installed.
            DevExpress.XtraGrid.Views.Grid.GridView view1 = this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView;
            if (view1 != null)
            {
                // With this off the focused cell looks like the rest of its row rather than being
                // highlighted on its own.
                view1.OptionsSelection.EnableAppearanceFocusedCell = false;

                view1.OptionsCustomization.AllowSort = true;

                // Removes the separator line the grid draws beside columns fixed to the left or
                // right.
                view1.FixedLineWidth = 0;

                view1.OptionsView.ShowGroupPanel = EnableGroup;
            }
        }

        /// <summary>
        /// Detaches the shared handlers from each registered view, releases both helpers and the
        /// cached repository items, and only then lets the base class dispose the views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in views.Values)
            {
                view.CustomUnboundColumnData -= new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(ColumnView_CustomUnboundColumnData);
                view.SelectionChanged -= new DevExpress.Data.SelectionChangedEventHandler(ColumnView_SelectionChanged);
                view.FocusedRowChanged -= new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(ColumnView_FocusedRowChanged);
                view.CustomColumnSort -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(ColumnView_CustomColumnSort);
                view.CustomColumnDisplayText -= new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(ColumnView_CustomColumnDisplayText);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).RowStyle -= new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(IxsafenDXTreeGridView_RowStyle);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).RowCellStyle -= new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(IxsafenDXTreeGridView_RowCellStyle);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowCellEditForEditing -= new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEditForEditing);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowCellEdit -= new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEdit);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanged -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanged);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanging -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanging);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).FilterEditorCreated -= new DevExpress.XtraGrid.Views.Base.FilterControlEventHandler(IxsafenDXTreeGridView_FilterEditorCreated);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).ShowFilterPopupListBox -= new DevExpress.XtraGrid.Views.Grid.FilterPopupListBoxEventHandler(IxsafenDXTreeGridView_ShowFilterPopupListBox);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowFilter -= new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(IxsafenDXTreeGridView_CustomRowFilter);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).RowCellClick -= new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(IxsafenDXTreeGridView_RowCellClick);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).MouseDown -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseDown);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).MouseMove -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseMove);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).MouseUp -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseUp);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).ColumnWidthChanged -= new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(IxsafenDXTreeGridView_ColumnWidthChanged);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnSort -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnSort);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).ShowingEditor -= new System.ComponentModel.CancelEventHandler(IxsafenDXTreeGridView_ShowingEditor);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnGroup -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnGroup);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).CustomDrawColumnHeader -= new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(IxsafenDXTreeGridView_CustomDrawColumnHeader);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).PopupMenuShowing -= new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(IxsafenDXTreeGridView_PopupMenuShowing);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).DragObjectDrop -= new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(IxsafenDXTreeGridView_DragObjectDrop);
                (view as DevExpress.XtraGrid.Views.Grid.GridView).GroupRowCollapsed -= new DevExpress.XtraGrid.Views.Base.RowEventHandler(IxsafenDXTreeGridView_GroupRowCollapsed);
                view.ShownEditor -= new EventHandler(IxsafenDXTreeGridView_ShownEditor);

                // Assigning null through the properties disposes the current helpers; on later
                // iterations both are already null and nothing more happens.
                this.MultiSelectionEditingHelper = null;
                this.AutoScrollHelper = null;
            }

            lastSelectionList = null;

            // Shared repository items are dropped together; GetRepositoryItem would rebuild the
            // cache if called afterwards.
            if (repositaryItems != null)
                repositaryItems.Clear();
            repositaryItems = null;

            // Runs last so the views are still alive while their handlers are being removed above.
            base.Dispose(disposing);


        }

        /// <summary>
        /// The setter disposes whatever helper is currently stored before keeping the new one, so
        /// callers must hand over a fresh instance each time; AddView and the EnableMultiEdit
        /// setter do so.
        /// </summary>
        public MultiSelectionEditingHelper MultiSelectionEditingHelper
        {
            get { return multiSelectionEditingHelper; }
            set
            {
                if (multiSelectionEditingHelper != null)
                    multiSelectionEditingHelper.Dispose();
                multiSelectionEditingHelper = value;
            }
        }

        private AutoScrollHelper autoScrollHelper;

        /// <summary>
        /// Same dispose-then-replace rule as MultiSelectionEditingHelper. AddView creates a helper
        /// for each GridView it registers, so only the last registered view keeps one; OnDragOver
        /// drives it.
        /// </summary>
        public AutoScrollHelper AutoScrollHelper
        {
            get { return autoScrollHelper; }
            set
            {
                if (autoScrollHelper != null)
                    autoScrollHelper.Dispose();
                autoScrollHelper = value;
            }
        }

        /// <summary>
        /// Registers a view under its Name. When a view of that name exists and overrideView is
        /// false, an existing view of the same type is returned and the passed view is neither
        /// added nor disposed; otherwise the old view is unhooked, removed and disposed. The new
        /// view is hooked, configured from the grid's current options, made the main view or the
        /// template of the detail level named relationName, and returned.
        /// </summary>
        protected DevExpress.XtraGrid.Views.Base.ColumnView AddView(DevExpress.XtraGrid.Views.Base.ColumnView view, bool main,
            string relationName, bool overrideView)
        {
            string key = view.Name;
            DevExpress.XtraGrid.Views.Base.ColumnView oldView = null;
            if (views.ContainsKey(key))
            {
                oldView = views[key];
                if (!overrideView)
                {
                    // Reuse case: callers must use the returned view, since the argument is
                    // discarded here.
                    if (view.GetType() == oldView.GetType())
                    {
                        return oldView;
                    }
                }
                // Removing with new delegate instances works because delegates compare equal when
                // they wrap the same method on the same target.
                oldView.CustomUnboundColumnData -= new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(ColumnView_CustomUnboundColumnData);
                oldView.SelectionChanged -= new DevExpress.Data.SelectionChangedEventHandler(ColumnView_SelectionChanged);
                oldView.FocusedRowChanged -= new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(ColumnView_FocusedRowChanged);
                oldView.CustomColumnSort -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(ColumnView_CustomColumnSort);
                oldView.CustomColumnDisplayText -= new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(ColumnView_CustomColumnDisplayText);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).RowStyle -= new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(IxsafenDXTreeGridView_RowStyle);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).RowCellStyle -= new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(IxsafenDXTreeGridView_RowCellStyle);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowCellEditForEditing -= new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEditForEditing);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowCellEdit -= new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEdit);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanged -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanged);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanging -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanging);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).FilterEditorCreated -= new DevExpress.XtraGrid.Views.Base.FilterControlEventHandler(IxsafenDXTreeGridView_FilterEditorCreated);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).ShowFilterPopupListBox -= new DevExpress.XtraGrid.Views.Grid.FilterPopupListBoxEventHandler(IxsafenDXTreeGridView_ShowFilterPopupListBox);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomRowFilter -= new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(IxsafenDXTreeGridView_CustomRowFilter);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).RowCellClick -= new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(IxsafenDXTreeGridView_RowCellClick);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseDown -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseDown);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseMove -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseMove);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseUp -= new System.Windows.Forms.MouseEventHandler(IxsafenDXTreeGridView_MouseUp);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).ColumnWidthChanged -= new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(IxsafenDXTreeGridView_ColumnWidthChanged);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnSort -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnSort);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).ShowingEditor -= new System.ComponentModel.CancelEventHandler(IxsafenDXTreeGridView_ShowingEditor);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnGroup -= new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnGroup);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomDrawColumnHeader -= new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(IxsafenDXTreeGridView_CustomDrawColumnHeader);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).PopupMenuShowing -= new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(IxsafenDXTreeGridView_PopupMenuShowing);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).DragObjectDrop -= new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(IxsafenDXTreeGridView_DragObjectDrop);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).GroupRowCollapsed -= new DevExpress.XtraGrid.Views.Base.RowEventHandler(IxsafenDXTreeGridView_GroupRowCollapsed);
                oldView.ShownEditor -= new EventHandler(IxsafenDXTreeGridView_ShownEditor);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).TopRowChanged -= new EventHandler(IxsafenDXTreeGridView_TopRowChanged);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomDrawRowIndicator -= new RowIndicatorCustomDrawEventHandler(IxsafenDXTreeGridView_CustomDrawRowIndicator);
                oldView.ValidatingEditor -= new BaseContainerValidateEditorEventHandler(IxsafenDXTreeGridView_ValidatingEditor);
                oldView.HiddenEditor -= new EventHandler(IxsafenDXTreeGridView_HiddenEditor);
                (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellMerge -= new CellMergeEventHandler(IxsafenDXTreeGridView_CellMerge);


                // Removed from the grid's collection before disposal so the control does not keep
                // a disposed view.
                this.ViewCollection.Remove(oldView);
                oldView.Dispose();
            }
            // From here oldView refers to the newly stored view; the name is reused as a working
            // variable.
            views[key] = view;
            oldView = views[key];
            // Each subscription below is matched by a removal in the list above, so replacing this
            // view later leaves none of these handlers attached.
            oldView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(ColumnView_CustomUnboundColumnData);

            oldView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(ColumnView_SelectionChanged);
            oldView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(ColumnView_FocusedRowChanged);
            oldView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(ColumnView_CustomColumnSort);
            oldView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(ColumnView_CustomColumnDisplayText);
            oldView.ShownEditor += new EventHandler(IxsafenDXTreeGridView_ShownEditor);

            (oldView as GridView).RowStyle += new RowStyleEventHandler(IxsafenDXTreeGridView_RowStyle);
            (oldView as GridView).RowCellStyle += new RowCellStyleEventHandler(IxsafenDXTreeGridView_RowCellStyle);
            (oldView as GridView).CustomRowCellEditForEditing += new CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEditForEditing);
            (oldView as GridView).CustomRowCellEdit += new CustomRowCellEditEventHandler(IxsafenDXTreeGridView_CustomRowCellEdit);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanged);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(IxsafenDXTreeGridView_CellValueChanging);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).FilterEditorCreated += new DevExpress.XtraGrid.Views.Base.FilterControlEventHandler(IxsafenDXTreeGridView_FilterEditorCreated);
            (oldView as GridView).ShowFilterPopupListBox += new FilterPopupListBoxEventHandler(IxsafenDXTreeGridView_ShowFilterPopupListBox);
            (oldView as GridView).CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(IxsafenDXTreeGridView_CustomRowFilter);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(IxsafenDXTreeGridView_RowCellClick);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseDown += new MouseEventHandler(IxsafenDXTreeGridView_MouseDown);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseMove += new MouseEventHandler(IxsafenDXTreeGridView_MouseMove);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).MouseUp += new MouseEventHandler(IxsafenDXTreeGridView_MouseUp);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).ColumnWidthChanged += new ColumnEventHandler(IxsafenDXTreeGridView_ColumnWidthChanged);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnSort);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).ShowingEditor += new System.ComponentModel.CancelEventHandler(IxsafenDXTreeGridView_ShowingEditor);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomColumnGroup += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(IxsafenDXTreeGridView_CustomColumnGroup);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomDrawColumnHeader += new ColumnHeaderCustomDrawEventHandler(IxsafenDXTreeGridView_CustomDrawColumnHeader);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(IxsafenDXTreeGridView_PopupMenuShowing);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).DragObjectDrop += new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(IxsafenDXTreeGridView_DragObjectDrop);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).GroupRowCollapsed += new DevExpress.XtraGrid.Views.Base.RowEventHandler(IxsafenDXTreeGridView_GroupRowCollapsed);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).TopRowChanged += new EventHandler(IxsafenDXTreeGridView_TopRowChanged);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(IxsafenDXTreeGridView_CustomDrawRowIndicator);
            oldView.ValidatingEditor += new BaseContainerValidateEditorEventHandler(IxsafenDXTreeGridView_ValidatingEditor);
            oldView.HiddenEditor += new EventHandler(IxsafenDXTreeGridView_HiddenEditor);
            (oldView as DevExpress.XtraGrid.Views.Grid.GridView).CellMerge += new CellMergeEventHandler(IxsafenDXTreeGridView_CellMerge);

            // Views are editable as a whole; whether a cell really opens an editor is decided per
            // column by AllowEdit and per cell by ShowingEditor.
            oldView.OptionsBehavior.Editable = true;

            // Rows take the control's font here; OnFontChanged keeps the main view in step when
            // the font changes later.
            if (oldView is GridView)
            {
                (oldView as GridView).Appearance.Row.Font = this.Font;
                // The wider indicator leaves room for the selection order numbers drawn by
                // CustomDrawRowIndicator; the SelectionInOrder setter applies the same widths to
                // the main view afterwards.
                if (SelectionInOrder)
                    (oldView as GridView).IndicatorWidth = 35;

                this.AutoScrollHelper = new AutoScrollHelper(oldView as GridView);

                (oldView as GridView).OptionsClipboard.CopyColumnHeaders = DefaultBoolean.False;
                (oldView as GridView).OptionsView.ShowAutoFilterRow = AutoFilter;
                (oldView as GridView).OptionsSelection.MultiSelect = multiSelect;

                (oldView as GridView).OptionsView.ShowGroupedColumns = true;


                // Same switch as the EnableMultiEdit setter, repeated so a view registered later
                // picks up the current mode: cell selection plus an editing helper, or whole-row
                // selection.
                if (EnableMultiEdit)
                {
                    (oldView as GridView).OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
                    this.MultiSelectionEditingHelper = new MultiSelectionEditingHelper(oldView as GridView);
                }
                else
                {
                    (oldView as GridView).OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                }
                (oldView as GridView).OptionsBehavior.AllowIncrementalSearch = true;


            }

            // A main view replaces MainView; any other view becomes the LevelTemplate of the level
            // node for relationName, creating the node when the level tree lacks one.
            if (main)
            {
                this.MainView = oldView;
            }
            else
            {
                DevExpress.XtraGrid.GridLevelNode viewNode = null;
                if (this.LevelTree.Nodes.Contains(relationName))
                {
                    viewNode = this.LevelTree.Nodes[relationName];
                }
                else
                {
                    viewNode = new DevExpress.XtraGrid.GridLevelNode();
                    viewNode.RelationName = relationName;
                    this.LevelTree.Nodes.Add(viewNode);
                }
                viewNode.LevelTemplate = view;
            }


            this.ViewCollection.Add(oldView);

            return oldView;
        }

        private void IxsafenDXTreeGridView_CellMerge(object sender, CellMergeEventArgs e)
        {
        }

        /// <summary>
        /// Counterpart of ShownEditor: detaches the EditValueChanging handler from the editor that
        /// was shown and forgets it.
        /// </summary>
        private void IxsafenDXTreeGridView_HiddenEditor(object sender, EventArgs e)
        {
            if (lastActiveEditor != null)
            {
                lastActiveEditor.EditValueChanging -= new ChangingEventHandler(ActiveEditor_EditValueChanging);
                lastActiveEditor = null;
            }
        }

        private void IxsafenDXTreeGridView_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
        }

        /// <summary>
        /// With SelectionInOrder on, each data row's indicator shows its 1-based place in
        /// SelectedHandles, the selection-order list, and a blank otherwise; group rows with
        /// negative handles keep the default. Example: rows 7 then 3 selected gives [7, 3], so row
        /// 7 shows 1, row 3 shows 2, and an unselected row gets FindIndex -1 + 1 = 0, a blank.
        /// </summary>
        void IxsafenDXTreeGridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (SelectionInOrder)
            {
                GridView view = (GridView)sender;
                if (e.Info.IsRowIndicator && e.RowHandle >= 0)
                {
                    int index = Array.FindIndex(SelectedHandles, x => x == e.RowHandle) + 1;
                    if (index > 0)
                        e.Info.DisplayText = index.ToString();
                    else
                        e.Info.DisplayText = " ";
                }
            }
        }

        void IxsafenDXTreeGridView_TopRowChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Selecting the whole text makes typing replace the value. The EditValueChanging
        /// subscription lets ValueChanging listeners veto each change, and the editor is remembered
        /// so HiddenEditor can detach it.
        /// </summary>
        void IxsafenDXTreeGridView_ShownEditor(object sender, EventArgs e)
        {
            this.CurrentView.ActiveEditor.SelectAll();

            this.CurrentView.ActiveEditor.EditValueChanging += new ChangingEventHandler(ActiveEditor_EditValueChanging);
            this.lastActiveEditor = this.CurrentView.ActiveEditor;
        }

        /// <summary>
        /// Reads the focused cell of the main view (GridView), not of the sending view. Cells whose
        /// tag has no property descriptor raise nothing; for the rest a ValueChangingEventArgs
        /// carries the row, the proposed value and the property name, and a listener that sets
        /// Cancel makes the editor reject the change, keeping the old value.
        /// </summary>
        private void ActiveEditor_EditValueChanging(object sender, ChangingEventArgs e)
        {
            int rowHandle = GridView.FocusedRowHandle;
            GridColumn column = GridView.FocusedColumn;

            DBObject row = this.GridView.GetRow(rowHandle) as DBObject;
            CellTag cellTag = GetCellTag(GridView, rowHandle, column.FieldName);
            if (cellTag != null && cellTag.PropertyDescriptor != null)
            {
                ValueChangingEventArgs args = new ValueChangingEventArgs(row, e.NewValue, cellTag.PropertyDescriptor.Name);
                OnValueChanging(args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        void IxsafenDXTreeGridView_GroupRowCollapsed(object sender, DevExpress.XtraGrid.Views.Base.RowEventArgs e)
        {
        }

        /// <summary>
        /// When a column header is dropped, for example onto the group panel, the column's new
        /// GroupIndex is copied into its Prop and the filter saved, so CreateColumns restores the
        /// user's grouping next time. Skipped while LockedSelected, so grouping applied by
        /// CreateColumns itself is not written back.
        /// </summary>
        void IxsafenDXTreeGridView_DragObjectDrop(object sender, DevExpress.XtraGrid.Views.Base.DragObjectDropEventArgs e)
        {
            DevExpress.XtraGrid.Columns.GridColumn column = e.DragObject as GridColumn;
            if (column != null)
            {
                Prop prop = column.Tag as Prop;
                if (prop != null)
                {
                    if (this.Filter != null && !LockedSelected)
                    {
                        prop.GroupIndex = column.GroupIndex;
                        SaveFilter();
                    }
                }
            }
        }

        /// <summary>
        /// Menu shown by PopupMenuShowing for data cells and the empty area below the rows; null
        /// disables it.
        /// </summary>
        DevExpress.XtraBars.PopupMenu popupMenu;

        public DevExpress.XtraBars.PopupMenu PopupMenu
        {
            get { return popupMenu; }
            set { popupMenu = value; }
        }

        /// <summary>
        /// Shows PopupMenu only when the click hit a data cell or the empty row area; e.Point is
        /// relative to the grid, hence the conversion to screen coordinates. Other areas are left
        /// to the grid.
        /// </summary>
        void IxsafenDXTreeGridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view1 = sender as GridView;
            GridHitInfo hitInfo = view1.CalcHitInfo(e.Point);
            if ((hitInfo.InRowCell || hitInfo.HitTest == GridHitTest.EmptyRow) && popupMenu != null)
            {
                popupMenu.ShowPopup(popupMenu.Manager, this.PointToScreen(e.Point));
            }
        }

        /// <summary>
        /// Draws the "_Check" header as a check box: the header background without caption or sort
        /// glyph, then a box that is checked when each selected object is checked. Example:
        /// selected {A, B} with only A checked draws it unchecked. With nothing selected the loop
        /// never runs and the box is drawn checked.
        /// </summary>
        void IxsafenDXTreeGridView_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            if (e.Column != null && e.Column.Name == "_Check")
            {
                e.Info.InnerElements.Clear();
                e.Info.Appearance.ForeColor = Color.Blue;
                e.Painter.DrawObject(e.Info);
                var cvalues = CheckedObjects;
                var svalues = SelectedObjects;

                bool flag = true;
                foreach (var svalue in svalues)
                {
                    if (!cvalues.Contains(svalue))
                    {
                        flag = false;
                        break;
                    }
                }
                DrawCheckBox(e.Graphics, e.Bounds, flag);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cancels editing for cells whose tag has no property descriptor or a read-only one; cells
        /// with no tag at all are left to the grid. The "_Check" column stays editable, overriding
        /// the cancel above, since its value is kept in the row tag rather than in a property.
        /// </summary>
        void IxsafenDXTreeGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CellTag cellTag = GetCellTag(CurrentView, CurrentView.FocusedRowHandle, CurrentView.FocusedColumn.FieldName);
            if (cellTag != null)
            {
                if (cellTag.PropertyDescriptor == null)
                {
                    e.Cancel = true;
                }
                if (cellTag.PropertyDescriptor != null && cellTag.PropertyDescriptor.IsReadOnly)
                {
                    e.Cancel = true;
                }
            }
            if (CurrentView.FocusedColumn.Name == "_Check")
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// In single selection the focused row is the selection, so SelectionChanged is raised on
        /// each focus move. In multiselect, a move with no modifier key and no mouse button down
        /// (plain keyboard navigation) collapses the selection to the focused row in every view;
        /// clicks and Shift or Ctrl moves keep the grid's own selection. The full Refresh
        /// afterwards also drops and rebuilds all row tags.
        /// </summary>
        void ColumnView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            if (!MultiSelect)
                OnSelectionChanged();
            else
            {
                if (Control.ModifierKeys == Keys.None && Control.MouseButtons == MouseButtons.None)
                    SelectedHandles = new int[] { this.ColumnView.FocusedRowHandle };
            }
            this.Refresh();
        }
        /// <summary>
        /// Сортирует объекты
        /// </summary>
        public event SortObjectEventHandler CustomColumnSort;
        /// <summary>
        /// Orders rows for columns with SortMode Custom and marks each comparison handled. A
        /// CustomColumnSort subscriber gets the first say; if it leaves Handled false, rows are
        /// ordered by chapter, then by value, then by the row objects themselves. Any exception is
        /// logged with the column name and rethrown.
        /// </summary>
        void IxsafenDXTreeGridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            e.Handled = true;
            try
            {
                ObjectBase row1 = null, row2 = null;
                ObjectSortOrder order = ObjectSortOrder.Ascending;
                if (e.SortOrder == DevExpress.Data.ColumnSortOrder.Descending)
                    order = ObjectSortOrder.Descending;

                SortObjectsEventArgs args = null;
                if (CustomColumnSort != null)
                {
                    row1 = e.RowObject1 as ObjectBase;
                    row2 = e.RowObject2 as ObjectBase;
                    args = new SortObjectsEventArgs() { Object1 = row1, Object2 = row2, 
                        Value1 = e.Value1, Value2 = e.Value2, Order = order, ColumnName = e.Column.Name };
                    CustomColumnSort.Invoke(this, args);
                }

                // Fallback used when there is no subscriber or it did not handle the pair.
                if (args == null || !args.Handled)
                {
                    // This first chapter check only decides whether rows are loaded from the data
                    // source: when the grid's Chapter has no subchapters and chapter grouping is
                    // on, row1 and row2 stay as they were (null unless a subscriber ran), which
                    // also skips the chapter and tie-break steps below. Otherwise rows are fetched
                    // by list index when both indexes are in range.
                    var sortChapter = Chapter;
                    bool groupChap = Options.Instance.ViewOptions.GroupChapters;
                    if (СompareChapters == CompareChaptersEnum.No)
                        groupChap = false;
                    if (sortChapter != null && !sortChapter.HasSubChapters && groupChap)
                    {
                        groupChap = false;
                    }
                    else
                    {
                        if (e.ListSourceRowIndex1 >= 0 && e.ListSourceRowIndex2 >= 0
                            && e.ListSourceRowIndex1 < (DataSource as DBObjectList).Count && e.ListSourceRowIndex2 < (DataSource as DBObjectList).Count)
                        {
                            row1 = (DataSource as DBObjectList)[e.ListSourceRowIndex1] as ObjectBase;
                            row2 = (DataSource as DBObjectList)[e.ListSourceRowIndex2] as ObjectBase;
                        }
                    }

                    // With both rows known the grouping decision is made afresh: the GroupChapters
                    // option, unless CompareChapters is No, and never when either row's chapter
                    // element is virtual.
                    if (row1 != null && row2 != null)
                    {
                        groupChap = Options.Instance.ViewOptions.GroupChapters;
                        if (СompareChapters == CompareChaptersEnum.No)
                            groupChap = false;
                        else
                        {
                            if (row1 is Row && row2 is Row)
                            {
                                ChapterElement ce1 = (row1 as Row).ChapterElement;
                                ChapterElement ce2 = (row2 as Row).ChapterElement;
                                if (ce1.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsVirtual) ||
                                    ((ce2.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsVirtual))))
                                {
                                    groupChap = false;
                                }
                            }
                        }

                        // Chapter ordering applies only to non-group columns, so grouping by a
                        // column is not split by chapter. Row tags' chapters are compared first;
                        // when tags are missing or their chapters share a ViewIndex, the objects'
                        // own chapters are compared. A nonzero result is negated for descending
                        // order and returned at once.
                        if (groupChap)
                        {
                            RowTag tag1 = GetRowTag(row1);
                            RowTag tag2 = GetRowTag(row2);
                            int sort1 = 0;
                            if (e.Column.GroupIndex == -1)
                            {
                                if (tag1 != null && tag2 != null && tag1.Chapter != null && tag2.Chapter != null)
                                {
                                    sort1 = tag1.Chapter.ViewIndex.CompareTo(tag2.Chapter.ViewIndex);
                                    if (sort1 != 0)
                                    {
                                        if (e.SortOrder == DevExpress.Data.ColumnSortOrder.Descending)
                                            sort1 = -sort1;
                                        e.Result = sort1;
                                        return;
                                    }
                                }
                                sort1 = row1.Chapter.ViewIndex.CompareTo(row2.Chapter.ViewIndex);
                                if (sort1 != 0)
                                {
                                    if (e.SortOrder == DevExpress.Data.ColumnSortOrder.Descending)
                                        sort1 = -sort1;
                                    e.Result = sort1;
                                    return;
                                }
                            }
                        }
                    }

                    // Value step. Nulls, or two values of the same IComparable type, go to
                    // Comparer.Default, which orders null first; mixed types are compared as text.
                    // Example: 5 against "abc" compares "5" with "abc".
                    int sort = 0;
                    if (e.Value1 == null || e.Value2 == null ||
                        (e.Value1.GetType() == e.Value2.GetType() && e.Value1 is IComparable))
                    {
                        sort = System.Collections.Comparer.Default.Compare(e.Value1, e.Value2);
                    }
                    else
                    {
                        sort = System.Collections.Comparer.Default.Compare(e.Value1.ToString(), e.Value2.ToString());
                    }
                    // Equal values on a non-group column are broken by comparing the row objects,
                    // which relies on Comparer.Default being able to compare them.
                    if (sort == 0 && e.Column.GroupIndex == -1 && row1 != null && row2 != null)
                    {
                        sort = System.Collections.Comparer.Default.Compare(row1, row2);
                    }
                    e.Result = sort;


                }
                else
                {
                    // The subscriber's result is used as it stands.
                    e.Handled = true;
                    e.Result = args.Result;
                }
            }
            catch (Exception)
            {
                // The exception is rethrown after logging, so it still reaches the grid.
                LogManager.Add("Ошибка сортировки по столбцу " + e.Column.Name, false);
                throw;
            }
        }

        /// <summary>
        /// Decides whether two rows fall into the same group using the same value comparison as the
        /// sort's value step, without chapter ordering. A comparison that throws counts as equal,
        /// putting both rows in one group.
        /// </summary>
        void IxsafenDXTreeGridView_CustomColumnGroup(object sender, CustomColumnSortEventArgs e)
        {
            e.Handled = true;
            try
            {
                if (e.Value1 == null || e.Value2 == null ||
                    (e.Value1.GetType() == e.Value2.GetType() && e.Value1 is IComparable))
                {
                    e.Result = System.Collections.Comparer.Default.Compare(e.Value1, e.Value2);
                }
                else
                {
                    e.Result = System.Collections.Comparer.Default.Compare(e.Value1.ToString(), e.Value2.ToString());
                }
            }
            catch
            {
                e.Result = 0;
            }
        }

        /// <summary>
        /// Stores the new pixel width under the Prop key that CreateColumns reads back and saves
        /// the filter; widths above 1 are restored as fixed widths. Skipped while LockedSelected,
        /// so the widths CreateColumns sets are not saved again.
        /// </summary>
        void IxsafenDXTreeGridView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            Prop prop = e.Column.Tag as Prop;
            if (prop != null)
            {
                if (this.Filter != null && !LockedSelected)
                {
                    Filter.ColumnsWidths[(prop).ToString()] = e.Column.Width;
                    SaveFilter();
                }
            }
        }

        /// <summary>
        /// Replaces the selection with the inclusive range between the two handles in one selection
        /// batch. A negative handle, such as a group row or a point outside any row, leaves the
        /// selection alone.
        /// </summary>
        private void SelectRows(GridView view, int startRow, int endRow)
        {
            if ((startRow > -1) && (endRow > -1))
            {
                view.BeginSelection();
                view.ClearSelection();
                view.SelectRange(startRow, endRow);
                view.EndSelection();
            }
        }

        /// <summary>
        /// Row handle under a point in the view's coordinates; CalcHitInfo reports a negative
        /// invalid handle when no row is there.
        /// </summary>
        private int GetRowAt(GridView view, int x, int y)
        {
            return view.CalcHitInfo(new Point(x, y)).RowHandle;
        }

        /// <summary>
        /// Ends any drag selection. Releasing the button over a row indicator while Alt alone is
        /// held opens the column selection dialog for the grid's FilterChapter.
        /// </summary>
        void IxsafenDXTreeGridView_MouseUp(object sender, MouseEventArgs e)
        {
            StartRowHandle = -1;
            CurrentRowHandle = -1;
            GridView view = sender as GridView;
            GridHitInfo info = view.CalcHitInfo(e.Location);
            if (info.HitTest == GridHitTest.RowIndicator)
            {
                if (Control.ModifierKeys == Keys.Alt)
                {
                    FilterProperties(null);
                }
            }
        }

        /// <summary>
        /// Drag selection: with the left button down, no modifier key and multi-edit off, the rows
        /// from the press point to the pointer are selected. Example: pressed on row 2 and moved to
        /// row 5 selects 2 through 5; moving back to row 4 reselects 2 through 4. Nothing is
        /// reselected while the pointer stays on one row.
        /// </summary>
        void IxsafenDXTreeGridView_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && !EnableMultiEdit)
            {
                int index = GetRowAt(sender as GridView, e.X, e.Y);

                if (CurrentRowHandle != index)
                {
                    CurrentRowHandle = index;
                    SelectRows(sender as GridView, StartRowHandle, CurrentRowHandle);
                }

            }
        }

        protected override void OnMouseMove(MouseEventArgs ev)
        {
            base.OnMouseMove(ev);
        }

        /// <summary>
        /// Remembers the pressed row for drag selection. Middle click, or left click with Alt
        /// alone, opens the object shown in the cell; other left clicks without Ctrl toggle Boolean
        /// cells in one click, and a single left click on the "_Check" header toggles the check
        /// marks of the selection.
        /// </summary>
        void IxsafenDXTreeGridView_MouseDown(object sender, MouseEventArgs e)
        {
            StartRowHandle = GetRowAt(sender as GridView, e.X, e.Y);

            if (e.Button == MouseButtons.Middle || e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Alt)
            {
                GridHitInfo hitInfo = (sender as GridView).CalcHitInfo(e.Location);

                ObjectBase obj = GetObject(StartRowHandle) as ObjectBase;
                
                // Opening needs an ObjectBase row and a data cell; the object opened is the cell's
                // value, not the row.
                if (obj != null && hitInfo.InRowCell && hitInfo.Column != null)
                {
                    object cellValue = (sender as GridView).GetRowCellValue(StartRowHandle, hitInfo.Column);
                    ObjectBase newobj = (sender as GridView).GetRowCellValue(StartRowHandle, hitInfo.Column) as ObjectBase;

                    // Link cells hold a CellTagObject wrapper; its Value is the object to open.
                    if (cellValue is CellTagObject)
                    {
                        newobj = (cellValue as CellTagObject).Value as ObjectBase;
                    }

                    if (newobj != null) 
                    {
                        bool res = true;
                        // Rows whose chapter element is virtual have nothing to open.
                        if (newobj is Row)
                        {
                            if ((newobj as Row).ChapterElement.FlagExist(ObjectFlags.IsVirtual))
                                res = false;
                        }

                        if (res)
                        {
                            // The Alt-left case requires Alt alone, so Ctrl can only be held with
                            // the middle button: plain middle click or Alt-left opens the card
                            // form, Ctrl plus middle click goes through API.Open.
                            if (!((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                Calculation.Controls.Dialogs.CardForm.Execute(newobj, UseCachedObject, true);
                            }
                            else
                                API.Open(newobj);
                        }
                    }
                }
                (e as DevExpress.Utils.DXMouseEventArgs).Handled = true;
            }
            else
            {
                // One-click toggle for Boolean properties: the cell is focused, its editor opened
                // and the check toggled at once, instead of the first click only focusing the
                // cell. The toggle reaches the row through checkEdit_EditValueChanged.
                if ((Control.ModifierKeys & Keys.Control) != Keys.Control && e.Button == MouseButtons.Left)
                {
                    GridView view1 = sender as GridView;
                    GridHitInfo hitInfo = view1.CalcHitInfo(e.Location);
                    if (hitInfo.InRowCell)
                    {
                        Database.DBObject obj = (sender as DevExpress.XtraGrid.Views.Base.ColumnView).GetRow(hitInfo.RowHandle) as Database.DBObject;
                        CellTag cell = GetCellTag(sender as DevExpress.XtraGrid.Views.Base.ColumnView, hitInfo.RowHandle, hitInfo.Column.FieldName);
                        if (cell != null)
                        {
                            if (cell.PropertyDescriptor is PropPropertyDescriptor)
                            {
                                if ((cell.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate.Type == Calculation.Database.PropertyType.Boolean)
                                {
                                    view1.FocusedRowHandle = hitInfo.RowHandle;
                                    view1.FocusedColumn = hitInfo.Column;
                                    view1.ShowEditor();
                                    CheckEdit edit = view1.ActiveEditor as CheckEdit;
                                    if (edit != null)
                                    {
                                        edit.Toggle();
                                        (e as DevExpress.Utils.DXMouseEventArgs).Handled = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // A single left click on the "_Check" header. The hit test uses the current
                // pointer position converted to grid coordinates rather than e.Location.
                if (e.Clicks == 1 && e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    GridHitInfo info1;
                    Point point = IxsafenDXTreeGridView.MousePosition;
                    Point pt = this.PointToClient(point);
                    info1 = (sender as GridView).CalcHitInfo(pt);

                    if (info1.InColumn && info1.Column.FieldName == "_Check")
                    {
                        // flag is true when each selected object is already checked or, with
                        // nothing selected, when anything at all is checked; the new state is its
                        // opposite. Example: nothing selected and nothing checked gives false, and
                        // the empty selection with append true makes SetChecked check every row;
                        // clicking again unchecks them all. Selection {A, B} with only A checked
                        // checks both.
                        bool flag = true;
                        var cvalues = CheckedObjects;
                        var svalues = SelectedObjects;
                        if (svalues.Length == 0)
                        {
                            flag = cvalues.Length != 0;
                        }
                        else
                        {
                            foreach (var svalue in svalues)
                            {
                                if (!cvalues.Contains(svalue))
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }

                        // This SetChecked overload holds lockChecked, so CheckedChanged is not
                        // raised for these marks.
                        SetChecked(sender as GridView, SelectedObjects, !flag, true);
                    }
                }

            }
        }

        private void IxsafenDXTreeGridView_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
        }

        /// <summary>
        /// Вызывается для фильтрации объектов вручную
        /// </summary>
        public event DBObjectEventHandler CustomObjectFilter;
        /// <summary>
        /// Вызывается для фильтрации вручную
        /// </summary>
        public event DevExpress.XtraGrid.Views.Base.RowFilterEventHandler CustomRowFilter;

        public event ToolTipEventHandler CustomToolTip;

        /// <summary>
        /// Hides objects the user may not view, and objects flagged Hidden unless the current user
        /// is an admin. Other rows go to CustomObjectFilter, whose Handled and Cancel decide
        /// handling and hiding, then, if still unhandled, to CustomRowFilter; Visible only counts
        /// once Handled is true. Rows nobody handles fall through to the grid's normal filtering,
        /// and rows past the end of the list are not examined.
        /// </summary>
        void IxsafenDXTreeGridView_CustomRowFilter(object sender, DevExpress.XtraGrid.Views.Base.RowFilterEventArgs e)
        {
            if (DataSource is DBObjectList && (DataSource as DBObjectList).Count > e.ListSourceRow)
            {
                ObjectBase row = (DataSource as DBObjectList)[e.ListSourceRow] as ObjectBase;

                if (row != null && (!row.Permission.View || ((row.FlagExist(ObjectFlags.Hidden)) && !Database.User.CurrentUser.IsAdmin)))
                {
                    e.Handled = true;
                    e.Visible = false;
                }

                if (!e.Handled)
                {
                    if (CustomObjectFilter != null)
                    {
                        var currentObj = (DataSource as DBObjectList)[e.ListSourceRow];
                        DBObjectEventArgs args = new DBObjectEventArgs(currentObj);
                        CustomObjectFilter.Invoke(sender, args);
                        e.Handled = args.Handled;
                        e.Visible = !args.Cancel;
                    }

                    if (CustomRowFilter != null && !e.Handled)
                        CustomRowFilter.Invoke(sender, e);
                }
            }
        }

        void IxsafenDXTreeGridView_ShowFilterPopupListBox(object sender, DevExpress.XtraGrid.Views.Grid.FilterPopupListBoxEventArgs e)
        {

        }

        /// <summary>
        /// Records a "_Check" click in the row tag as the value changes, before it is posted, so
        /// CheckedObjects and CheckedHandles already include it when CheckedChanged fires. Other
        /// columns are ignored here.
        /// </summary>
        void IxsafenDXTreeGridView_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            Database.DBObject row = (sender as DevExpress.XtraGrid.Views.Base.ColumnView).GetRow(e.RowHandle) as Database.DBObject;

            CellTag cellTag = GetCellTag(sender as DevExpress.XtraGrid.Views.Base.ColumnView, e.RowHandle, e.Column.FieldName);
            RowTag tag = GetRowTag(row);
            if (tag != null)
            {
                if (e.Column.Name == "_Check")
                {
                    tag.CheckedState = Convert.ToBoolean(e.Value);
                    OnCheckedChanged();
                }
            }
        }

        /// <summary>
        /// Hooks the filter editor so that BeforeShowValueEditor can supply value editors matching
        /// the columns.
        /// </summary>
        void IxsafenDXTreeGridView_FilterEditorCreated(object sender, DevExpress.XtraGrid.Views.Base.FilterControlEventArgs e)
        {
            if (e.FilterControl != null)
            {
                e.FilterControl.BeforeShowValueEditor += new DevExpress.XtraEditors.Filtering.ShowValueEditorEventHandler(FilterControl_BeforeShowValueEditor);
                e.FilterControl.PopupMenuShowing += new DevExpress.XtraEditors.Filtering.PopupMenuShowingEventHandler(FilterControl_PopupMenuShowing);
                e.FilterControl.ShowFilterControlMenu +=new DevExpress.XtraEditors.Filtering.ShowFilterControlMenuEventHandler(FilterControl_ShowFilterControlMenu);
            }
        }

        void FilterControl_ShowFilterControlMenu(object sender, DevExpress.XtraEditors.Filtering.ShowFilterControlMenuEventArgs e)
        {
        }

        void FilterControl_PopupMenuShowing(object sender, DevExpress.XtraEditors.Filtering.PopupMenuShowingEventArgs e)
        {
        }

        /// <summary>
        /// Picks the value editor for a filter condition. For a column in Value filter mode the
        /// editing editor chosen for the first visible row is reused, e.g. a date editor for a Date
        /// property, and a shared property editor may be loaded with that row's descriptor. Columns
        /// in DisplayText mode, which CreateColumns sets on each filter field column, get a plain
        /// text editor. With no visible rows no tag is found and the default editor stays.
        /// </summary>
        void FilterControl_BeforeShowValueEditor(object sender, DevExpress.XtraEditors.Filtering.ShowValueEditorEventArgs e)
        {
            int rowHandle = this.ColumnView.GetVisibleRowHandle(0);
            GridColumn column = null;
            column = this.Columns[e.CurrentNode.Property.Name];
            if (column.FilterMode == ColumnFilterMode.Value)
            {
                CustomRowCellEditEventArgs edit = new CustomRowCellEditEventArgs(rowHandle, column);
                RepositoryItem item = GetRepositoryItem(this.CurrentView, edit);
                if (item != null)
                    e.CustomRepositoryItem = item;
            }
            else
            {
                e.CustomRepositoryItem = new RepositoryItemTextEdit();
            }
        }

        /// <summary>
        /// Display editor per cell: a cell tag with an image gets a text editor showing that image,
        /// and a Boolean property gets the shared check editor, which wins over the image. Cells
        /// matching neither keep the column's own editor.
        /// </summary>
        void IxsafenDXTreeGridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            RepositoryItem result = null;
            DBObject row = (sender as DevExpress.XtraGrid.Views.Base.ColumnView).GetRow(e.RowHandle) as DBObject;
            CellTag cell = GetCellTag(sender as DevExpress.XtraGrid.Views.Base.ColumnView, e.RowHandle, e.Column.FieldName);
            if (cell != null)
            {
                if (cell.Image != null)
                {
                    RepositoryItemTextEdit edit = new RepositoryItemTextEdit();
                    edit.ContextImage = cell.Image;
                    result = edit;
                }
                if (cell.PropertyDescriptor is PropPropertyDescriptor)
                {
                    PropertyType type = (cell.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate.Type;
                    switch (type)
                    {
                        case PropertyType.Boolean:
                            result = GetRepositoryItem("RepositoryItemCheckEdit");
                            break;
                    }
                }
            }
            if (result != null)
                e.RepositoryItem = result;
        }

        /// <summary>
        /// "_Check" changes are handled by CellValueChanging and the unbound set path, so they
        /// raise nothing here. For other cells with a tag, ValueChanged reports the property name
        /// and value; outside multi-edit the row is then refreshed, which drops its tag so text and
        /// colors follow the new value.
        /// </summary>
        void IxsafenDXTreeGridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.Name == "_Check")
                return;

            DBObject row = (sender as DevExpress.XtraGrid.Views.Base.ColumnView).GetRow(e.RowHandle) as DBObject;

            CellTag cellTag = GetCellTag(sender as DevExpress.XtraGrid.Views.Base.ColumnView, e.RowHandle, e.Column.FieldName);
            if (cellTag != null)
            {
                OnValueChanged(new ValueChangedEventArgs(row, cellTag.PropertyDescriptor.Name, e.Value));
                if (!EnableMultiEdit)
                    RefreshRow(row);
            }
        }

        /// <summary>
        /// Editing editor per cell; the overload sets e.RepositoryItem itself when it finds one.
        /// </summary>
        void IxsafenDXTreeGridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
            GetRepositoryItem(sender as DevExpress.XtraGrid.Views.Base.ColumnView, e);
        }

        /// <summary>
        /// Returns a cached, shared repository item by key, creating the whole cache on first use.
        /// Because one instance serves every cell, per-cell settings such as a property editor's
        /// Dictionary or ReadOnly are overwritten on each request. An unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        private RepositoryItem GetRepositoryItem(string name)
        {
            if (repositaryItems == null)
            {
                repositaryItems = new Dictionary<string, RepositoryItem>();
                // The three property-editor items differ only in ControlType; their formula
                // callbacks forward to the CanSelectPropertyValue and SelectPropertyValue events.
                PropertyGridEditorRepositoryItem item = new PropertyGridEditorRepositoryItem();
                item.CreateFormula = new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
                item.CanCreateFormula = new RepositoryItemCreateFormula(RepositoryItemCanCreateFormula);
                item.ControlType = typeof(PropertyGridEditorControl);
                repositaryItems["PropertyGridEditorRepositoryItem"] = item;

                PropertyGridEditorRepositoryItem item2 = new PropertyGridEditorRepositoryItem();
                item2.CreateFormula = new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
                item2.CanCreateFormula = new RepositoryItemCreateFormula(RepositoryItemCanCreateFormula);
                item2.ControlType = typeof(LinkGridEditorControl);
                repositaryItems["LinkGridEditorRepositoryItem"] = item2;

                PropertyGridEditorRepositoryItem item3 = new PropertyGridEditorRepositoryItem();
                item3.CreateFormula = new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
                item3.CanCreateFormula = new RepositoryItemCreateFormula(RepositoryItemCanCreateFormula);
                item3.ControlType = typeof(TimeSpanGridEditorControl);

                repositaryItems["TimeSpanGridEditorControl"] = item3;

                RepositoryItemDateEdit dateEdit = new RepositoryItemDateEdit();
                // Mask and both formats share day.month.year, so entered text and displayed text
                // have the same shape.
                dateEdit.EditMask = "dd.MM.yyyy";
                dateEdit.DisplayFormat.FormatString = "dd.MM.yyyy";
                dateEdit.EditFormat.FormatString = "dd.MM.yyyy";
                repositaryItems["RepositoryItemDateEdit"] = dateEdit;

                RepositoryItemDateEdit dateTimeEdit = new RepositoryItemDateEdit();
                dateTimeEdit.EditMask = "dd.MM.yyyy, HH:mm";
                dateTimeEdit.DisplayFormat.FormatString = "dd.MM.yyyy, HH:mm";
                dateTimeEdit.EditFormat.FormatString = "dd.MM.yyyy, HH:mm";
                // Adds time editing to the calendar drop-down of the date-and-time editor.
                dateTimeEdit.CalendarTimeEditing = DefaultBoolean.True;

                dateTimeEdit.DoubleClick += new EventHandler(dateTimeEdit_DoubleClick);
                repositaryItems["RepositoryItemDateTimeEdit"] = dateTimeEdit;

                // Posting on each toggle keeps Boolean cells written immediately; see
                // checkEdit_EditValueChanged.
                RepositoryItemCheckEdit checkEdit = new IxsafenRepositoryItemCheckEdit();
                checkEdit.EditValueChanged += new EventHandler(checkEdit_EditValueChanged);
                repositaryItems["RepositoryItemCheckEdit"] = checkEdit;

                RepositoryItemCalcEdit calcEdit = new RepositoryItemCalcEdit();
                repositaryItems["RepositoryItemCalcEdit"] = calcEdit;

                RepositoryItemTextEdit textEdit = new RepositoryItemTextEdit();
                repositaryItems["RepositoryItemTextEdit"] = calcEdit;
            }
            return repositaryItems[name];
        }

        /// <summary>
        /// Chooses the editing editor from the cell tag's descriptor: Boolean, Date, DateTime and
        /// Time get their dedicated items; Link and LinkList get the link editor unless the
        /// template's PropertyChapter is a SelectionChapter; any other type, and any descriptor
        /// that is not a PropPropertyDescriptor, gets the generic property editor. A tag without a
        /// descriptor yields null and the grid keeps its editor.
        /// </summary>
        private RepositoryItem GetRepositoryItem(DevExpress.XtraGrid.Views.Base.ColumnView view, CustomRowCellEditEventArgs e)
        {
            RepositoryItem result = null;

            DBObject row = view.GetRow(e.RowHandle) as DBObject;

            CellTag cell = GetCellTag(view, e.RowHandle, e.Column.FieldName);
            if (cell != null)
            {
                if (cell.PropertyDescriptor != null)
                {
                    if (cell.PropertyDescriptor is PropPropertyDescriptor)
                    {
                        PropertyTemplate template = (cell.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate;
                        switch (template.Type)
                        {
                            case PropertyType.Boolean:
                                result = GetRepositoryItem("RepositoryItemCheckEdit");
                                break;
                            case PropertyType.Date:
                                result = GetRepositoryItem("RepositoryItemDateEdit");
                                break;
                            case PropertyType.DateTime:
                                result = GetRepositoryItem("RepositoryItemDateTimeEdit");
                                break;
                            case PropertyType.Time:
                                result = GetRepositoryItem("TimeSpanGridEditorControl");
                                break;

                            case PropertyType.Link:
                            case PropertyType.LinkList:
                                {
                                    if (!(template.PropertyChapter is SelectionChapter))
                                    {
                                        result = GetRepositoryItem("LinkGridEditorRepositoryItem");
                                    }
                                    else
                                    {
                                        result = GetRepositoryItem("PropertyGridEditorRepositoryItem");
                                    }
                                    break;
                                }
                            default:
                                result = GetRepositoryItem("PropertyGridEditorRepositoryItem");
                                break;
                        }
                    }
                    else
                    {
                        result = GetRepositoryItem("PropertyGridEditorRepositoryItem");
                    }
                }

                // The generic and link editors read what to edit from this shared Dictionary, so
                // it is cleared and refilled with this cell's descriptor, owning object and
                // UseCachedObject flag on each request.
                if (result is PropertyGridEditorRepositoryItem)
                {
                    Dictionary<string, object> dictionary = (result as PropertyGridEditorRepositoryItem).Dictionary;
                    dictionary.Clear();
                    dictionary["Descriptor"] = cell.PropertyDescriptor;
                    dictionary["Object"] = cell.Object;
                    dictionary["UseCachedObject"] = UseCachedObject;
                }

                // Set on each request because the shared item still carries the previous cell's
                // ReadOnly flag.
                if (cell.PropertyDescriptor != null)
                    result.ReadOnly = cell.PropertyDescriptor.IsReadOnly;
            }
            if (result != null)
                e.RepositoryItem = result;
            return result;
        }

        /// <summary>
        /// Cell text comes from the cell tag when one exists, located by turning the list index
        /// into a row handle. NaN shows as empty; Object.Equals is used because a boxed double NaN
        /// equals Double.NaN under Equals, while == on NaN is false. A float NaN does not match.
        /// </summary>
        void ColumnView_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            CellTag cell = GetCellTag(sender as DevExpress.XtraGrid.Views.Base.ColumnView, (sender as DevExpress.XtraGrid.Views.Base.ColumnView).GetRowHandle(e.ListSourceRowIndex), e.Column.FieldName);
            if (cell != null)
                e.DisplayText = cell.DisplayText;
            if (Object.Equals(e.Value, Double.NaN))
            {
                e.DisplayText = "";
            }
        }

        /// <summary>
        /// Selected cells, and while not printing and not in multi-edit the selected rows, keep the
        /// grid's selection colors. Other cells are styled from the row tag: SetNodeStyle sets row
        /// colors, then the column's Prop and the cell tag adjust font and colors. Cells given no
        /// tag-driven style get a diagonal gradient toward white.
        /// </summary>
        void IxsafenDXTreeGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if ((this.ColumnView as GridView).IsCellSelected(e.RowHandle, e.Column) && !printing)
            {
            }
            else
            {
                if (SelectedHandles.Contains(e.RowHandle) && !EnableMultiEdit && !printing)
                {
                    return;
                }
                AppearanceObject appear = new AppearanceObject();
                DBObject obj = (this.CurrentView.GetRow(e.RowHandle)) as DBObject;
                RowTag nodeTag = GetRowTag(obj);

                if (nodeTag != null)
                {
                    // Row-level colors come first, so the cell-level values set below replace
                    // them.
                    SetNodeStyle(obj, nodeTag, appear);

                    string columnName = e.Column.FieldName;
                    bool styleApply = false;
                    if (nodeTag.CellTags.ContainsKey(columnName))
                    {
                        // Starts from the grid's font so the style changes below are relative to
                        // it.
                        appear.Font = e.Appearance.Font;
                        CellTag tag1 = nodeTag.CellTags[columnName];

                        Prop prop = e.Column.Tag as Prop;
                        if (prop != null)
                        {
                            if (prop.Bold.HasValue)
                            {
                                // Bold from the column's Prop: true adds the flag, false removes
                                // it only when present, leaving other styles. Example: Bold|Italic
                                // with Bold false gives Italic.
                                FontStyle style5 = appear.Font.Style;

                                if (prop.Bold.Value)
                                    style5 = appear.Font.Style | FontStyle.Bold;
                                else
                                {
                                    if (appear.Font.Style.HasFlag(FontStyle.Bold))
                                        style5 = style5 ^ FontStyle.Bold;
                                }
                                appear.Font = new Font(appear.Font, style5);
                                styleApply = true;
                            }
                        }


                        // A cell tag's FontStyle replaces the whole style, including any Bold just
                        // applied.
                        if (tag1.FontStyle.HasValue)
                        {
                            appear.Font = new System.Drawing.Font(appear.Font, tag1.FontStyle.Value);
                            styleApply = true;
                        }

                        // Underlined cells are those holding an object or CellTagObject, the same
                        // cells a middle click opens.
                        if (tag1.Value is ObjectBase || tag1.Value is CellTagObject)
                        {
                            appear.Font = new System.Drawing.Font(appear.Font, appear.Font.Style | FontStyle.Underline);
                        }

                        if (tag1.BackColor.HasValue || tag1.BackColor2.HasValue)
                        {
                            if (tag1.BackColor.HasValue)
                                appear.BackColor = tag1.BackColor.Value;
                            if (tag1.BackColor2.HasValue)
                                appear.BackColor2 = tag1.BackColor2.Value;
                            if (tag1.BackColor.HasValue)
                                e.Appearance.BackColor = tag1.BackColor.Value;
                            if (tag1.BackColor2.HasValue)
                                e.Appearance.BackColor2 = tag1.BackColor2.Value;
                            styleApply = true;
                        }
                        else
                        {
                            // During printing a cell without its own color takes the row tag's
                            // BackColor.
                            if (this.IsPrinting && nodeTag.BackColor.HasValue)
                            {
                                e.Appearance.BackColor = nodeTag.BackColor.Value;
                            }
                        }

                        if (tag1.ForeColor.HasValue)
                        {
                            appear.ForeColor = tag1.ForeColor.Value;
                            styleApply = true;
                        }
                    }
                    // No Prop font, tag font or tag color was applied: the background becomes a
                    // ForwardDiagonal gradient ending in white.
                    if (!styleApply)
                    {
                        appear.BackColor2 = Color.White;
                        appear.GradientMode = LinearGradientMode.ForwardDiagonal;
                    }

                    e.CombineAppearance(appear);
                }
            }
        }

        void IxsafenDXTreeGridView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
        }
        /// <summary>
        /// Applies row colors and reports whether any rule fired; RowCellStyle ignores the result.
        /// With SetNodesStyle off nothing happens unless the tag has a BackColor, and then all
        /// rules below still run. Later rules win: deleted or virtual rows are gray, rows whose
        /// UserId is another user's light green and the current user's light blue, and a tag
        /// BackColor overrides all. Example: a deleted row whose tag has BackColor red gets a red
        /// background and gray text.
        /// </summary>
        protected virtual bool SetNodeStyle(DBObject obj, RowTag tag, AppearanceObject e)
        {
            if (!SetNodesStyle && !tag.BackColor.HasValue)
                return false;
            bool result = false;
            if (obj != null)
            {
                if ((obj.Deleted))
                {
                    e.BackColor = Color.LightGray;
                    e.ForeColor = Color.Gray;
                    result = true;
                }
                if (obj is Calculation.Database.Row && (obj as Calculation.Database.Row).FlagExist(Calculation.Database.ObjectFlags.IsVirtual))
                {
                    e.BackColor = Color.LightGray;
                    e.ForeColor = Color.Gray;
                    result = true;
                }

                // User colors need a connector to compare with the current user's id and skip
                // deleted rows; a UserId of 0 gets no color.
                if (!obj.Deleted && Database.DatabaseHelper.Connector != null)
                {
                    if (obj.UserId != 0 && obj.UserId != Database.DatabaseHelper.Connector.CurrentUser.Id)
                    {
                        e.BackColor = Color.LightGreen;
                        result = true;
                    }

                    if (obj.UserId != 0 && obj.UserId == Database.DatabaseHelper.Connector.CurrentUser.Id)
                    {
                        e.BackColor = Color.LightBlue;
                        result = true;
                    }
                }

                if (tag.BackColor.HasValue)
                {
                    e.BackColor = tag.BackColor.Value;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Tooltips for data cells. The "_RowImage" cell shows the tag's StateText, or else
        /// chapter, owner, the user holding the object when UserId is positive, creation and change
        /// time; "_State" shows the row's StateText. Other cells ask CustomToolTip when subscribed.
        /// For the two service columns e.Info is set even when no text was found, which suppresses
        /// any tooltip there.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender,  DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Finds the view under the pointer, main or detail, so hit testing uses that view's
            // layout.
            GridView gridView1 = base.GetViewAt(e.ControlMousePosition) as GridView;
            if (gridView1 != null)
            {
                GridHitInfo hitInfo = gridView1.CalcHitInfo(e.ControlMousePosition);
                ToolTipControlInfo info = null;
                if (hitInfo.InRowCell)
                {
                    string text = null;
                    if (hitInfo.Column.FieldName == "_RowImage" || hitInfo.Column.FieldName == "_State")
                    {
                        RowTag rowTag = GetRowTag(gridView1, hitInfo.RowHandle);
                        CellTag cell = GetCellTag(gridView1, hitInfo.RowHandle, hitInfo.Column.FieldName);
                        if (cell != null)
                        {
                            if (hitInfo.Column.FieldName == "_RowImage")
                            {
                                if (cell.StateText != null)
                                {
                                    text = cell.StateText;
                                }
                                else
                                {
                                    // The chapter comes from the row tag, or from the cell tag's
                                    // Tag when the row tag has none; without either, the text
                                    // starts with a line break before the owner line.
                                    BaseChapter chapter = rowTag.Chapter;
                                    if (chapter == null)
                                        chapter = cell.Tag as BaseChapter;
                                    if (chapter != null)
                                    {
                                        text = "Раздел: " + chapter.Caption;
                                        if (ApplicationOptions.DebugMode)
                                            text += "Раздел: " + chapter.Type;
                                    }
                                    ObjectBase obj = GetObject(hitInfo.RowHandle) as ObjectBase;
                                    if (obj != null)
                                    {
                                        string t1 = "";
                                        // Users are looked up by id among all users; an unknown id
                                        // leaves the name empty rather than failing.
                                        Calculation.Database.User user = DataSchema.Instance.AllUsers.FindById(obj.OwnerId) as Calculation.Database.User;
                                        if (user != null)
                                            t1 = user.Caption;
                                        text += Environment.NewLine + String.Format("Владелец '{0}'", t1);
                                        if (obj.UserId > 0)
                                        {
                                            t1 = "";
                                            user = DataSchema.Instance.AllUsers.FindById(obj.UserId) as Calculation.Database.User;
                                            if (user != null)
                                                t1 = user.Caption;

                                            text += Environment.NewLine + String.Format("Взят на изменение пользователем '{0}'", t1);
                                        }

                                        text += Environment.NewLine + String.Format("Время создания '{0}'", obj.CreationTime.ToString());
                                        text += Environment.NewLine + String.Format("Время изменения '{0}'", obj.ChangedTime.ToString());
                                    }
                                }

                            }
                            if (hitInfo.Column.FieldName == "_State")
                            {
                                text = rowTag.StateText;
                            }
                        }
                        if (text != null)
                            info = new ToolTipControlInfo(new CellToolTipInfo(hitInfo.RowHandle, hitInfo.Column, "cell"), text);
                        e.Info = info;
                    }
                    else
                    {
                        if (CustomToolTip != null)
                        {
                            RowTag rowTag = GetRowTag(gridView1, hitInfo.RowHandle);
                            CellTag cell = GetCellTag(gridView1, hitInfo.RowHandle, hitInfo.Column.FieldName);
                            if (cell != null)
                            {
                                TooltipEventArgs args1 = new TooltipEventArgs();
                                args1.CellTag = cell;
                                Database.DBObject obj = gridView1.GetRow(hitInfo.RowHandle) as Database.DBObject;
                                args1.Object = obj;

                                CustomToolTip.Invoke(this, args1);
                                // Only a handled result changes the tooltip: non-blank text is
                                // shown, blank text clears it.
                                if (args1.Handled)
                                {
                                    if (args1.Tooltip != null && !String.IsNullOrWhiteSpace(args1.Tooltip))
                                        info = new ToolTipControlInfo(new CellToolTipInfo(hitInfo.RowHandle, hitInfo.Column, "cell"), args1.Tooltip);
                                    e.Info = info;
                                }
                            }
                        }
                    }
                }
            }
        }

        ToolTipController toolTipController;

        void ColumnView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
        }

        /// <summary>
        /// Raised by the grid; forwards to OnSelectionChanged.
        /// </summary>
        void ColumnView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Keeps lastSelectionList in selection order while SelectionInOrder is on, then raises
        /// SelectionChanged. Rows no longer selected are removed and newly selected ones appended
        /// in the order the view reports them. Example: list [4, 2] with current selection {2, 7}
        /// gives [2, 7].
        /// </summary>
        private void OnSelectionChanged()
        {
            if (SelectionInOrder)
            {
                List<int> list = this.ColumnView.GetSelectedRows().ToList();
                // Walks backward so RemoveAt does not shift entries not yet visited.
                for (int i = lastSelectionList.Count - 1; i >= 0; i--)
                {
                    int key = lastSelectionList[i];
                    if (!list.Contains(key))
                    {
                        lastSelectionList.RemoveAt(i);
                    }
                }
                foreach (int key in list)
                {
                    if (!lastSelectionList.Contains(key))
                        lastSelectionList.Add(key);
                }
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised for each grid selection change, and in single selection for each focus change.
        /// </summary>
        public event EventHandler SelectionChanged;

        public event EventHandler CheckedChanged;
        /// <summary>
        /// Suppressed while the object[] SetChecked overload runs.
        /// </summary>
        private void OnCheckedChanged()
        {
            if (lockChecked)
                return;
            if (CheckedChanged != null)
            {
                CheckedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get requests go to the virtual CustomUnboundColumnData, where derived grids supply
        /// values and cell tags. Set requests write through the cell tag:
        /// BeforePropertyValueChanged may cancel; otherwise the descriptor sets the value on the
        /// tag's object, the row's cell tags are cleared and AfterPropertyValueChanged follows. A
        /// "_Check" set stores the mark in the row tag and raises CheckedChanged.
        /// </summary>
        void ColumnView_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            if (e.IsGetData)
                CustomUnboundColumnData(e);
            if (e.IsSetData)
            {
                var row = e.Row as Database.DBObject;
                var tag = GetRowTag(row);
                if (tag != null)
                {
                    string key = e.Column.FieldName;
                    if (tag.CellTags.ContainsKey(key))
                    {
                        CellTag cellTag = tag.CellTags[key];
                        if (cellTag != null && cellTag.PropertyDescriptor != null)
                        {
                            PropertyEventArgs args = new PropertyEventArgs() { PropertyName = cellTag.PropertyDescriptor.Name, NewValue = e.Value, Obj = cellTag.Object as Database.DBObject };
                            OnBeforePropertyValueChanged(args);

                            if (!args.Cancel)
                            {
                                cellTag.PropertyDescriptor.SetValue(cellTag.Object, e.Value);
                                // Cell tags are dropped so GetCellTag rebuilds their text and
                                // colors from the new value.
                                tag.CellTags.Clear();

                                // Fresh args, so anything a Before handler changed does not leak
                                // into the After notification.
                                args = new PropertyEventArgs() { PropertyName = cellTag.PropertyDescriptor.Name, NewValue = e.Value, Obj = cellTag.Object as Database.DBObject };
                                OnAfterPropertyValueChanged(args);
                            }
                        }
                        if (e.Column.Name == "_Check")
                        {
                            if (cellTag != null)
                                cellTag.Value = e.Value;
                            tag.CheckedState = Convert.ToBoolean(e.Value);
                            OnCheckedChanged();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Обновляет строку в таблице
        /// Если строка редактируется, то данные будут утеряны
        /// </summary>
        public void RefreshCurrentRow()
        {
            // Keeps the check mark across dropping the row's tag: the state is read, the tag
            // removed, the row updated and refreshed, and the saved state written back through the
            // "_Check" column. A row that had no tag is written back as unchecked.
            bool val = false;
            Database.DBObject obj = GetObject(this.CurrentView.FocusedRowHandle) as Database.DBObject;
            if (obj != null)
            {
                if (RowTags.ContainsKey(obj.ObjectId))
                {
                    val = RowTags[obj.ObjectId].CheckedState;
                    RowTag r;
                    RowTags.TryRemove(obj.ObjectId, out r);
                }
                this.CurrentView.UpdateCurrentRow();
                this.CurrentView.RefreshRow(this.CurrentView.FocusedRowHandle);

                object f = this.CurrentView.GetRowCellValue(this.CurrentView.FocusedRowHandle, this.CurrentView.Columns["_Check"]);
                this.CurrentView.SetRowCellValue(this.CurrentView.FocusedRowHandle, this.CurrentView.Columns["_Check"], val);
            }
        }
        /// <summary>
        /// Обновляет строку в таблице
        /// </summary>
        /// <param name="obj">Объект строки</param>
        public void RefreshRow(Database.DBObject obj)
        {
            // Same as RefreshCurrentRow for any object; an object missing from the data source
            // gives handle -1.
            bool val = false;
            if (RowTags.ContainsKey(obj.ObjectId))
            {
                val = RowTags[obj.ObjectId].CheckedState;
                RowTag r;
                RowTags.TryRemove(obj.ObjectId, out r);
            }
            int r1 = GetRowHandle(obj);
            this.CurrentView.RefreshRow(r1);

            object f = this.CurrentView.GetRowCellValue(r1, this.CurrentView.Columns["_Check"]);
            this.CurrentView.SetRowCellValue(r1, this.CurrentView.Columns["_Check"], val);
        }
        /// <summary>
        /// Вызывается при получении данных не связанных колонок в таблице
        /// </summary>
        /// <param name="e"></param>
        protected virtual void CustomUnboundColumnData(DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
        }

        #region Properties
        /// <summary>
        /// Only columns built afterwards by CreateColumns take the new default; existing columns
        /// keep their AllowEdit.
        /// </summary>
        public bool EnableEditing
        {
            get { return enableEditing; }
            set
            {
                enableEditing = value;
            }
        }
        /// <summary>
        /// Разрешена ли группировка
        /// </summary>
        public bool EnableGroup
        {
            get { return enableGroup; }
            set
            {
                // Applied to the main view at once; SetBandedMainView applies it again when the
                // layout changes.
                enableGroup = value;
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsView.ShowGroupPanel = enableGroup;
            }
        }
        /// <summary>
        /// Empty by default, which turns off filter persistence: SaveFilter returns early and the
        /// Filter getter does not call LoadFilter.
        /// </summary>
        string filterName = "";

        bool filterAutoload = true;

        /// <summary>
        /// Name of the current user's stored property that holds this grid's serialized filter.
        /// </summary>
        public virtual string FilterName
        {
            get { return filterName; }
            set { filterName = value; }
        }
        /// <summary>
        /// When false, LoadFilter loads nothing and only refreshes the captions of a filter
        /// assigned by other means.
        /// </summary>
        [Browsable(false)]
        public bool FilterAutoload
        {
            get { return filterAutoload; }
            set { filterAutoload = value; }
        }

        /// <summary>
        /// Вызывается перед тем, как свойство изменится
        /// </summary>
        public event PropertyEventHandler BeforePropertyValueChanged;
        /// <summary>
        /// Вызывается после того, как свойство изменится
        /// </summary>
        public event PropertyEventHandler AfterPropertyValueChanged;

        /// <summary>
        /// Handlers can set Cancel to stop the unbound set path from writing the value.
        /// </summary>
        protected virtual void OnBeforePropertyValueChanged(PropertyEventArgs e)
        {
            if (BeforePropertyValueChanged != null)
            {
                BeforePropertyValueChanged(this, e);
            }
        }

        /// <summary>
        /// Вызывается перед тем, как формула будет создана
        /// Необходимо для установки разрешения на создание формул
        /// </summary>
        public event CreateFormulaEventHandler CanSelectPropertyValue;
        /// <summary>
        /// Reached through a repository item's CanCreateFormula callback.
        /// </summary>
        protected virtual void OnCanCreateFormula(CreateFormulaEventArgs e)
        {
            if (CanSelectPropertyValue != null)
            {
                CanSelectPropertyValue(this, e);
            }
        }

        /// <summary>
        /// Вызывается при создании формулы
        /// </summary>
        public event CreateFormulaEventHandler SelectPropertyValue;
        /// <summary>
        /// Reached through a repository item's CreateFormula callback.
        /// </summary>
        protected virtual void OnCreateFormula(CreateFormulaEventArgs e)
        {
            if (SelectPropertyValue != null)
            {
                SelectPropertyValue(this, e);
            }
        }

        /// <summary>
        /// Adapter matching the RepositoryItemCreateFormula delegate.
        /// </summary>
        private void RepositoryItemCreateFormula(CreateFormulaEventArgs args)
        {
            OnCreateFormula(args);
        }

        private void RepositoryItemCanCreateFormula(CreateFormulaEventArgs args)
        {
            OnCanCreateFormula(args);
        }

        protected virtual void OnAfterPropertyValueChanged(PropertyEventArgs e)
        {
            if (AfterPropertyValueChanged != null)
            {
                AfterPropertyValueChanged(this, e);
            }
        }

        /// <summary>
        /// Вызывается при добавлении нового объекта как, например, связанного
        /// </summary>
        public event ObjectEventHandler BeforePropertyObjectAdded;

        protected virtual void OnBeforePropertyObjectAdded(ObjectEventArgs e)
        {
            if (BeforePropertyObjectAdded != null)
            {
                BeforePropertyObjectAdded(this, e);
            }
        }

        #endregion
        #region MyRegion

        /// <summary>
        /// Возникает, когда перетаскиваемый объект попадает в пределы элемента управления.
        /// </summary>
        /// <param name="drgevent"></param>
        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            // Scrolls when a drag nears the grid's edge, using the helper AddView created for the
            // last registered GridView.
            autoScrollHelper.ScrollIfNeeded();
        }

        protected override void OnDoubleClick(System.EventArgs e)
        {
            base.OnDoubleClick(e);
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        #endregion
        /// <summary>
        /// Passed to CardForm.Execute and into the property editors' Dictionary.
        /// </summary>
        bool showCachedCard = false;
        /// <summary>
        /// Показывает кэшированную карточку
        /// </summary>
        public bool UseCachedObject
        {
            get
            {
                return showCachedCard;
            }
            set
            {
                showCachedCard = value;
            }
        }

        bool autoFilter = false;

        public bool AutoFilter
        {
            get
            {
                return autoFilter;
            }
            set
            {
                // Applied to the main view at once; AddView applies it to views registered later.
                autoFilter = value;
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsView.ShowAutoFilterRow = autoFilter;
            }
        }

        /// <summary>
        /// Exports the grid to an .xlsx file chosen by the user and opens it. printing is set
        /// meanwhile so RowCellStyle styles selected rows from their tags as well; it is reset
        /// whether or not the dialog was confirmed.
        /// </summary>
        public void ExportToXLS()
        {
            printing = true;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "xlsx";
            dialog.Filter = "Файлы Excel |*.xlsx";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                XlsxExportOptionsEx opts = new XlsxExportOptionsEx(TextExportMode.Value);
                opts.CustomizeCell += new CustomizeCellEventHandler(opts_CustomizeCell);
                opts.ExportType = ExportType.Default;
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsPrint.UsePrintStyles = false;
                // UsePrintStyles was just turned off, so the export takes the view's on-screen
                // appearances, including those set in RowCellStyle.
                this.ExportToXlsx(dialog.FileName, opts);
                opts.CustomizeCell -= new CustomizeCellEventHandler(opts_CustomizeCell);
                // Opens the file with the application associated with .xlsx.
                System.Diagnostics.Process.Start(dialog.FileName);
            }
            printing = false;
        }
        
        /// <summary>
        /// Adjusts each exported cell; setting Handled makes the exporter use the changed value or
        /// formatting. A CellTagObject is unwrapped first, so the checks below see the inner
        /// object; Booleans become localized yes/no words, and a tag back color, DateTime and
        /// numeric formats are applied.
        /// </summary>
        private void opts_CustomizeCell(CustomizeCellEventArgs e)
        {
            if (e.Value is CellTagObject)
            {
                e.Value = (e.Value as CellTagObject).Value as ObjectBase;
                e.Handled = true;
            }
            if (e.Value is Boolean)
            {
                bool val = (bool)e.Value;
                if (val)
                    e.Value = "Да";
                else
                    e.Value = "Нет";
                e.Handled = true;
            }
            // Cell tags are looked up in the focused view with the exported row handle.
            CellTag cell = GetCellTag(CurrentView, e.RowHandle, e.ColumnFieldName);
            if (cell != null && cell.BackColor.HasValue)
            {
                e.Formatting.BackColor = cell.BackColor.Value;
                e.Handled = true;
            }

            if (e.Value is DateTime)
            {
                e.Formatting.FormatType = FormatType.DateTime;
                // Day.month.year with hours and minutes; seconds are dropped.
                e.Formatting.FormatString = "dd.MM.yyyy HH:mm";
                e.Handled = true;
            }
            if (e.Value is int || e.Value is double)
            {
                e.Formatting.FormatType = FormatType.Numeric;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Prints through a preview window. With rows selected only those rows print; all columns
        /// are made printable and then, unless exactly one cell in one row is selected, columns not
        /// selected in the focused row are excluded. Example: in cell selection, columns A and B
        /// selected over rows 3 to 5 prints rows 3 to 5 with only A and B.
        /// </summary>
        public void Print()
        {
            printing = true;
            if (SelectedRows != null && SelectedRows.Count > 0)
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsPrint.PrintSelectedRowsOnly = true;
            else
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsPrint.PrintSelectedRowsOnly = false;
            
            DevExpress.XtraPrinting.PrintingSystem printingSystem1 = new PrintingSystem();
            // This also makes the service columns printable, which CreateColumns created as
            // non-printable; the change stays after printing.
            foreach (GridColumn column in (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).Columns)
            {
                column.OptionsColumn.Printable = DefaultBoolean.True;
            }
            
            GridColumn[] col = (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).GetSelectedCells(
                ((this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView)).FocusedRowHandle);
            // A single selected cell in a single row counts as no real selection, so all rows
            // print.
            if (col != null && col.Length == 1 && SelectedRows != null && SelectedRows.Count == 1)
            {
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsPrint.PrintSelectedRowsOnly = false;
            }
            else
            {
                if (col != null && col.Length > 0)
                {
                    List<GridColumn> selColumns = new List<GridColumn>(col);
                    foreach (GridColumn column in (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).Columns)
                    {
                        if (selColumns.IndexOf(column) == -1)
                            column.OptionsColumn.Printable = DefaultBoolean.False;
                    }
                }
            }
            (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsPrint.AutoWidth = false;
            PrintableComponentLink link1 = new PrintableComponentLink(printingSystem1);
            link1.Component = this;

            link1.Landscape = true;
            link1.PaperKind = System.Drawing.Printing.PaperKind.A4;
            // Margins are in hundredths of an inch: half an inch left and right and a fifth top
            // and bottom, on landscape A4.
            link1.Margins = new System.Drawing.Printing.Margins(50, 50, 20, 20);
            
            link1.CreateDocument();

            // Prints at 100 percent.
            printingSystem1.Document.ScaleFactor = 1f;

            PrintPreviewRibbonFormEx form = new PrintPreviewRibbonFormEx();
            form.PrintingSystem = printingSystem1;
            // The preview is modeless; printing is reset right after it opens, once the document
            // has already been built.
            form.Show();

            printing = false;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }
        /// <summary>
        /// В данный момент редактируется значение в таблице?
        /// </summary>
        public bool InEditMode
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Lower 16 bits. Example: 0x12345678 gives 0x5678.
        /// </summary>
        public int LowWord(int number)
        {
            return number & 0xffff;
        }
        /// <summary>
        /// Upper 16 bits left in place, not shifted down. Example: 0x12345678 gives 0x12340000.
        /// </summary>
        public int HighWord(int number)
        {
            return (int)(number & 0xFFFF0000);
        }

        /// <summary>
        /// Passed to CreateColumns, which uses it only as an ObjectsGridViewComparer, to choose the
        /// sort column and whether manual sorting is allowed. Any non-null comparer also stops
        /// CreateColumns from building one from the chapter's sort settings.
        /// </summary>
        System.Collections.Generic.IComparer<DBObject> comparer;
        /// <summary>
        /// Сравнитель объектов для сортировки
        /// </summary>
        public System.Collections.Generic.IComparer<DBObject> Comparer
        {
            get { return comparer; }
            set { comparer = value; }
        }

        #region Filters

        [Browsable(false)]
        public virtual Type FilterType
        {
            // A non-null type is instantiated by LoadFilter with Activator.CreateInstance and so
            // needs a parameterless constructor; null turns loading off.
            get { return null; }
        }

        /// <summary>
        /// Object whose chapter supplies FilterChapter and the default filter; null in this class.
        /// </summary>
        public virtual DBObject FilterObject
        {
            get { return null; }
        }

        Database.ChapterElement filterChapter;

        public virtual Database.ChapterElement FilterChapter
        {
            // An explicitly set chapter wins; otherwise it comes from FilterObject: a chapter's
            // own IChapter, an object's chapter, or a link's parent chapter. Each is cast to
            // ChapterElement, so other chapter kinds give null.
            get
            {
                if (filterChapter != null)
                    return filterChapter;
                if (FilterObject == null)
                    return null;
                if (FilterObject is Database.BaseChapter)
                    return (FilterObject as Database.BaseChapter).IChapter as Database.ChapterElement;
                if (FilterObject is Database.ObjectBase)
                    return (FilterObject as Database.ObjectBase).Chapter.IChapter as Database.ChapterElement;
                if (FilterObject is Database.BaseLink)
                {
                    return (FilterObject as Database.BaseLink).ParentChapter.IChapter as Database.ChapterElement;
                }
                return null;
            }
            set
            {
                filterChapter = value;
            }
        }

        /// <summary>
        /// Shorthand: no link template, user rather than system dialog, and the result saved.
        /// </summary>
        public void FilterProperties(BaseChapter chapter = null)
        {
            FilterProperties(chapter, null, false, true);
        }

        /// <summary>
        /// Shows the column selection dialog for a chapter, FilterChapter by default. The main form
        /// is used as owner only from its own thread. On OK the chosen filter replaces the current
        /// one (its captions refreshed by the filter setter), needCreateColumns forces the next
        /// CreateColumns to rebuild, UpdateTree runs, and the filter is saved unless save is false.
        /// </summary>
        public void FilterProperties(BaseChapter chapter, LinkTemplate lt, bool system, bool save = true)
        {
            if (chapter == null)
                chapter = FilterChapter;
            var dialog = new global::Controls.Filters.SelectProperties(
                Calculation.Database.DataSchema.Instance.ActivePart, FilterObject, Filter, null, SelectType, chapter, lt);
            dialog.SystemDialog = system;

            BaseForm mf = ServiceManager.Instance.MainForm;
            if (mf.InvokeRequired)
                mf = null;
            if (dialog.ShowDialog(mf) == DialogResult.OK)
            {
                Filter = dialog.Filter;
                needCreateColumns = true;
                UpdateTree();
                if (save)
                    SaveFilter();
            }
        }

        public virtual void UpdateTree()
        {
            // Resets the "_State" width to the default and reloads the caption dictionaries.
            statusWidth = 24;
            UpdatePropsCaptions();
        }

        public virtual global::Controls.Filters.SelectType SelectType
        {
            get
            {
                // Passed to the selection dialog; this class allows all.
                return global::Controls.Filters.SelectType.All;
            }
        }

        /// <summary>
        /// Hook called on a freshly created filter before defaults are loaded into it.
        /// </summary>
        protected virtual void InitFilter(BaseObjectLinkColumnFilter filter)
        {
        }

        /// <summary>
        /// Ensures filter holds something when persistence is on. An in-memory filter is kept;
        /// otherwise the user's stored string is parsed through a blank FilterType instance. If
        /// that yields nothing or no visible fields, a default is built: for an ObjectBase
        /// FilterObject a clone of its chapter's Filter (when FilterType is ObjectColumnFilter) or
        /// FilterLinks, otherwise LoadDefaults. Captions are refreshed on each call.
        /// </summary>
        public void LoadFilter()
        {
            if (FilterName != "" && FilterAutoload && FilterType != null)
            {
                if (filter == null)
                {
                    if (Database.User.CurrentUser != null && Database.User.CurrentUser.GetProperty(FilterName) != null)
                    {
                        filter = Activator.CreateInstance(FilterType) as BaseObjectLinkColumnFilter;
                        filter = filter.GetObject(Calculation.Database.User.CurrentUser.GetProperty(FilterName));
                    }
                }
                if (filter == null || filter.VisibleFields.Count == 0)
                {
                    filter = Activator.CreateInstance(FilterType) as BaseObjectLinkColumnFilter;
                    InitFilter(filter);
                    BaseChapter chapter = null;
                    if (this.FilterObject is ObjectBase)
                    {
                        if (this.FilterObject is BaseChapter)
                            chapter = this.FilterObject as BaseChapter;
                        else
                        {
                            chapter = (this.FilterObject as ObjectBase).Chapter;
                        }
                        // In this branch the instance prepared by InitFilter above is replaced by
                        // the clone.
                        if (this.FilterType == typeof(ObjectColumnFilter))
                            filter = chapter.Filter.Clone();
                        else
                        {
                            filter = chapter.FilterLinks.Clone();
                        }
                    }
                    else
                        filter.LoadDefaults(FilterObject);
                }
            }
            LoadFilterCaptions();
        }

        /// <summary>
        /// Sets captions of non-link visible fields from FilterChapter's templates. A two-part
        /// field is captioned "first/second", the second part looked up in each chapter the first
        /// property points to, the last match winning. Example: first caption Client and second
        /// caption City give "Client/City". Link fields are left alone.
        /// </summary>
        public virtual void LoadFilterCaptions()
        {
            var chap = FilterChapter;
            if (chap != null && filter != null)
            {
                foreach (Prop prop in filter.VisibleFields)
                {
                    if (!prop.LinkProp)
                    {
                        if (prop.SecondName != "")
                        {
                            var template = chap.Properties[prop.FirstName];
                            if (template != null)
                            {
                                foreach (
                                    BaseChapter template2 in template.PropertyChapters)
                                {
                                    var template3 = (template2.IChapter as ChapterElement).Properties[prop.SecondName];
                                    if (template3 != null)
                                        prop.Caption = template.Caption + "/" + template3.Caption;
                                }
                            }
                        }
                        else
                        {
                            var template = chap.Properties[prop.Name];
                            if (template != null)
                                prop.Caption = template.Caption;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the filter into the current user's property named FilterName; an empty name
        /// saves nothing. The field is read rather than Filter so saving does not trigger a load.
        /// </summary>
        public void SaveFilter()
        {
            string name = FilterName;
            if (name == "")
                return;

            string value = filter.GetString();
            Database.User.CurrentUser.SetProperty(name, value);
        }

        /// <summary>
        /// Caption lookup from most to least specific: this grid's chapters, all chapters of the
        /// active configuration, then browsable properties of the base classes. An unknown key
        /// gives an empty string.
        /// </summary>
        private string GetPropCaption(string key)
        {
            string t = "";
            if (CurrentPropCaptions != null && CurrentPropCaptions.ContainsKey(key))
                t = CurrentPropCaptions[key];
            else
            {
                if (AllPropertyPropCaptions.ContainsKey(key))
                    t = AllPropertyPropCaptions[key];
                else
                {
                    if (AllPropCaptions.ContainsKey(key))
                        t = AllPropCaptions[key];
                }


            }
            return t;

        }

        /// <summary>
        /// Captions each visible field from GetPropCaption; when the full key is unknown, the
        /// captions of both key halves are joined with "/" if both exist. A field with no caption
        /// found ends with an empty one, replacing any caption set earlier; CreateColumns then
        /// falls back to the column name.
        /// </summary>
        private void UpdateFilter(BaseObjectLinkColumnFilter _filter)
        {
            if (_filter == null)
                return;
            foreach (Prop prop in _filter.VisibleFields)
            {
                string name = prop.ToString();

                string firstKey = prop.KeyFirst;
                string secondKey = prop.KeySecond;
                string propCaption = GetPropCaption(name);
                if(string.IsNullOrEmpty(propCaption))
                {
                    string firstCaption = GetPropCaption(firstKey);
                    string secondCaption = GetPropCaption(secondKey);
                    if (!string.IsNullOrEmpty(firstCaption) && !string.IsNullOrEmpty(secondCaption))
                        propCaption = firstCaption + "/" + secondCaption;
                }

                prop.Caption = propCaption;
            }
        }

        /// <summary>
        /// Assigning a different instance runs UpdateFilter on it; assigning the same instance
        /// again does nothing.
        /// </summary>
        internal BaseObjectLinkColumnFilter filter
        {
            get
            {
                return _filter;
            }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    if (_filter != null)
                    {
                        UpdateFilter(_filter);
                    }
                }
            }
        }


        /// <summary>
        /// Filter seen by the last CreateColumns, compared by CompareFilters; RecreateColumns
        /// clears it to force a rebuild. It holds the same instance, not a copy, so width, caption
        /// or level changes made inside that instance compare as equal.
        /// </summary>
        internal BaseObjectLinkColumnFilter lastfilter = null;

        internal BaseObjectLinkColumnFilter _filter = null;
        /// <summary>
        /// Фильтр объектов в данной таблице
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public BaseObjectLinkColumnFilter Filter
        {
            get
            {
                // Each read with persistence on goes through LoadFilter, which keeps a loaded
                // filter but recomputes its captions.
                if (FilterType != null && FilterName != "")
                {
                    LoadFilter();
                }
                return filter;
            }
            set
            {
                filter = value;
            }
        }
        #endregion

        bool selectionInOrder = false;

        public bool SelectionInOrder
        {
            get { return selectionInOrder; }
            // Indicator width follows: 35 pixels for order numbers, 20 otherwise.
            set
            {
                selectionInOrder = value;
                if (this.ColumnView != null)
                {
                    if (selectionInOrder)
                        (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).IndicatorWidth = 35;
                    else
                        (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).IndicatorWidth = 20;
                }
            }
        }

        /// <summary>
        /// Set by FilterProperties so the next CreateColumns rebuilds even if the filters compare
        /// equal; cleared by that rebuild.
        /// </summary>
        bool needCreateColumns = false;
        /// <summary>
        /// Prebuilt columns inserted by CreateColumns at ColumnInfo.Index, or appended when the
        /// index is past the end.
        /// </summary>
        List<ColumnInfo> userColumns = new List<ColumnInfo>();
        /// <summary>
        /// Дополнительные колонки
        /// </summary>
        public List<ColumnInfo> UserColumns
        {
            get { return userColumns; }
        }

        /// <summary>
        /// Extra Prop columns appended after the filter's fields; a non-empty list makes each
        /// CreateColumns call rebuild.
        /// </summary>
        List<Prop> userProps = new List<Prop>();
        public List<Prop> UserProps
        {
            get { return userProps; }
        }

        /// <summary>
        /// Width of the "_State" column: 24 by default, widened to the widest state images plus 4
        /// as row tags are built, reset by ResetTags and UpdateTree.
        /// </summary>
        int statusWidth = 24;

        /// <summary>
        /// Nesting counter: Refresh and OnPaint do nothing while it is above zero.
        /// </summary>
        int suspendRefresh = 0;
        /// <summary>
        /// Возвращает true, когда обновление таблицы запрещено
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool SuspendedRefresh
        {
            get { return suspendRefresh > 0; }
        }
        /// <summary>
        /// Запрещает обновление таблицы
        /// </summary>
        /// <remarks>
        /// Не забывайте снимать запрет с помощью метода ResumeRefresh
        /// </remarks>
        public void SuspendRefresh()
        {
            // Calls nest; each must be matched by ResumeRefresh.
            suspendRefresh++;
        }
        /// <summary>
        /// Отменяет запрет обновления таблицы
        /// </summary>
        public void ResumeRefresh()
        {
            // Never goes below zero, so an extra call is harmless.
            if (suspendRefresh > 0)
                suspendRefresh--;
        }

        /// <summary>
        /// Loads into this grid's CurrentPropCaptions, creating it if needed.
        /// </summary>
        public void GetProps(BaseChapter chap, bool replace)
        {
            if (CurrentPropCaptions == null)
                CurrentPropCaptions = new Dictionary<string, string>();
            GetProps(chap, replace, CurrentPropCaptions);
        }

        /// <summary>
        /// Walks a chapter tree, recording caption and type for link-template properties (as link
        /// props) and row-template properties of each ChapterElement, then recursing into
        /// subchapters. With replace, entries are overwritten. Without it, row captions and types
        /// are only added when missing, while a link caption is only updated when its key already
        /// exists and is never added.
        /// </summary>
        public void GetProps(BaseChapter chap, bool replace, Dictionary<string, string> PropCaptions)
        {
            if (chap is ChapterElement)
            {
                foreach (LinkTemplate template in (chap as ChapterElement).ConsistedChapters)
                {
                    foreach (PropertyTemplate template2 in
                        template.Properties)
                    {
                        Prop prop = new Prop(template2.Name, template2.Caption, true);
                        if (!replace)
                        {
                            if (PropCaptions.ContainsKey(prop.ToString()))
                                PropCaptions[prop.ToString()] = template2.Caption;
                            if (!PropTypes.ContainsKey(prop.ToString()))
                                PropTypes.Add(prop.ToString(), template2.Type);
                        }
                        else
                        {
                            PropCaptions[prop.ToString()] = template2.Caption;
                            PropTypes[prop.ToString()] = template2.Type;
                        }
                    }
                }

                foreach (PropertyTemplate template in (chap as ChapterElement).RowTemplate.Properties)
                {
                    Prop prop = new Prop(template.Name, template.Caption, false);
                    if (!replace)
                    {
                        if (!PropCaptions.ContainsKey(prop.ToString()))
                            PropCaptions.Add(prop.ToString(), template.Caption);
                        if (!PropTypes.ContainsKey(prop.ToString()))
                            PropTypes.Add(prop.ToString(), template.Type);
                    }
                    else
                    {
                        PropCaptions[prop.ToString()] = template.Caption;
                        PropTypes[prop.ToString()] = template.Type;
                    }
                }

            }
            if (chap != null)
            {
                foreach (BaseChapter chap2 in chap.Chapters)
                {
                    // Recursion runs for any non-null chapter, element or not.
                    GetProps(chap2, replace, PropCaptions);
                }
            }
        }

        /// <summary>
        /// Fills the static caption dictionaries, adding only missing keys, and rebuilds this
        /// grid's CurrentPropCaptions. Static entries come from browsable properties of Row, Link
        /// (as link props), Coefficient, Document and FormBase, then from the chapters of the
        /// active configuration. Current entries come from FilterChapter and then Chapter, so
        /// Chapter wins on conflicts, plus the browsable properties of a non-element Chapter's data
        /// type.
        /// </summary>
        void UpdatePropsCaptions()
        {
            if (AllPropCaptions == null)
                AllPropCaptions = new Dictionary<string, string>();
            if (AllPropertyPropCaptions == null)
                AllPropertyPropCaptions = new Dictionary<string, string>();
            CurrentPropCaptions = new Dictionary<string, string>();

            PropertyDescriptorCollection col;
            col = TypeDescriptor.GetProperties(typeof(Row));
            foreach (PropertyDescriptor st in col)
            {
                if (st.IsBrowsable)
                {
                    Prop prop = new Prop(st.Name, st.DisplayName, false);
                    if (!AllPropCaptions.ContainsKey(prop.ToString()))
                        AllPropCaptions.Add(prop.ToString(), st.DisplayName);
                }
            }
            col = TypeDescriptor.GetProperties(typeof(Calculation.Database.Link));
            foreach (PropertyDescriptor st in col)
            {
                if (st.IsBrowsable)
                {
                    Prop prop = new Prop(st.Name, st.DisplayName, true);
                    if (!AllPropCaptions.ContainsKey(prop.ToString()))
                        AllPropCaptions.Add(prop.ToString(), st.DisplayName);
                }
            }
            col = TypeDescriptor.GetProperties(typeof(Coefficient));
            foreach (PropertyDescriptor st in col)
            {
                if (st.IsBrowsable)
                {
                    Prop prop = new Prop(st.Name, st.DisplayName, false);
                    if (!AllPropCaptions.ContainsKey(prop.ToString()))
                        AllPropCaptions.Add(prop.ToString(), st.DisplayName);
                }
            }

            col = TypeDescriptor.GetProperties(typeof(Calculation.Database.Document));
            foreach (PropertyDescriptor st in col)
            {
                if (st.IsBrowsable)
                {
                    Prop prop = new Prop(st.Name, st.DisplayName, false);
                    if (!AllPropCaptions.ContainsKey(prop.ToString()))
                        AllPropCaptions.Add(prop.ToString(), st.DisplayName);
                }
            }

            col = TypeDescriptor.GetProperties(typeof(FormBase));
            foreach (PropertyDescriptor st in col)
            {
                if (st.IsBrowsable)
                {
                    Prop prop = new Prop(st.Name, st.DisplayName, false);
                    if (!AllPropCaptions.ContainsKey(prop.ToString()))
                        AllPropCaptions.Add(prop.ToString(), st.DisplayName);
                }
            }

            if (DataSchema.Instance != null && DataSchema.Instance.ActivePart != null)
            {
                GetProps(DataSchema.Instance.ActivePart.Config.AllChapters, false, AllPropertyPropCaptions);
            
            }
            if (this.FilterChapter != null)
                GetProps(this.FilterChapter, true, CurrentPropCaptions);
            if (Chapter != null)
                GetProps(Chapter, true, CurrentPropCaptions);
            if (Chapter != null && !(Chapter is ChapterElement))
            {
                col = TypeDescriptor.GetProperties(Chapter.GetDataType());
                foreach (PropertyDescriptor st in col)
                {
                    if (st.IsBrowsable)
                    {
                        Prop prop = new Prop(st.Name, st.DisplayName, false);
                        CurrentPropCaptions[prop.ToString()] = st.DisplayName;
                    }
                }
            }

        }

        /// <summary>
        /// Shared by all grids; filled by UpdatePropsCaptions and never cleared.
        /// </summary>
        public static Dictionary<string, string> AllPropertyPropCaptions;
        public static Dictionary<string, string> AllPropCaptions;

        /// <summary>
        /// Per-grid captions, rebuilt by each UpdatePropsCaptions call; first in GetPropCaption's
        /// lookup.
        /// </summary>
        public Dictionary<string, string> CurrentPropCaptions;

        /// <summary>
        /// Which service columns CreateColumns puts in front of the data columns: row image and
        /// state on, check column off.
        /// </summary>
        private bool createTypeColumn = true;
        private bool createStatusColumn = true;
        private bool createCheckColumn = false;
        /// <summary>
        /// Создать столбец с типом
        /// </summary>
        public bool CreateTypeColumn
        {
            get { return createTypeColumn; }
            set { createTypeColumn = value; }
        }

        /// <summary>
        /// Создает колонку со статусом
        /// </summary>
        public bool CreateStatusColumn
        {
            get { return createStatusColumn; }
            set { createStatusColumn = value; }
        }


        public bool CreateCheckColumn
        {
            get { return createCheckColumn; }
            set { createCheckColumn = value; }
        }


        private bool rowsMultiEdit = true;

        /// <summary>
        /// Множественное редактирование полей
        /// </summary>
        public bool RowsMultiEdit
        {
            get { return rowsMultiEdit; }
            set { rowsMultiEdit = value; }
        }

        private bool enableMultiEdit = false;

        /// <summary>
        /// Включен ли множественный выбор
        /// </summary>
        public bool EnableMultiEdit
        {
            get { return enableMultiEdit; }
            set
            {

                // Switches the main view at once: on means cell selection and a new editing
                // helper; off means row selection, with the current helper kept. Views registered
                // later take the mode from AddView.
                enableMultiEdit = value;
                if (EnableMultiEdit)
                {
                    (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
                    this.MultiSelectionEditingHelper = new MultiSelectionEditingHelper(this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView);
                }
                else
                {
                    (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                }
            }
        }

        protected virtual RepositoryItem GetRepositaryItem(CellTag tag)
        {
            return null;
        }

        /// <summary>
        /// Compares a column list with a collection position by position on name, field name,
        /// FixedWidth and width; a count difference fails at once.
        /// </summary>
        private bool ColumnsEqual(List<GridColumn> columns, CollectionBase baseColumns)
        {
            bool result = true;
            if (baseColumns.Count != columns.Count)
                return false;
            int index = -1;
            foreach(GridColumn baseColumn in baseColumns)
            {
                index++;
                GridColumn column = columns[index];
                if (column.Name != baseColumn.Name || column.FieldName != baseColumn.FieldName || 
                    column.OptionsColumn.FixedWidth != baseColumn.OptionsColumn.FixedWidth ||
                    column.Width != baseColumn.Width)
                    return false;
            }
            return result;
        }

        /// <summary>
        /// Only CreationTime and ChangedTime are known to be dates from the name alone; everything
        /// else starts as Object and CreateColumns overrides it when PropTypes knows the type.
        /// </summary>
        UnboundColumnType GetColumnType(Calculation.Database.Filters.Prop prop)
        {
            UnboundColumnType result = UnboundColumnType.Object;
            if (prop.Name == "CreationTime")
            {
                result = UnboundColumnType.DateTime;
            }
            if (prop.Name == "ChangedTime")
            {
                result = UnboundColumnType.DateTime;
            }
            return result;
        }

        /// <summary>
        /// Memo maps to String and Float to Decimal. Link, time and zone types stay Object.
        /// </summary>
        UnboundColumnType GetColumnType(Calculation.Database.PropertyType pt)
        {
            UnboundColumnType result = UnboundColumnType.Object;
            switch (pt)
            {
                case Calculation.Database.PropertyType.Number:
                    result = UnboundColumnType.Integer;
                    break;
                case Calculation.Database.PropertyType.Memo:
                    result = UnboundColumnType.String;
                    break;
                case Calculation.Database.PropertyType.Float:
                    result = UnboundColumnType.Decimal;
                    break;
                case Calculation.Database.PropertyType.String:
                    result = UnboundColumnType.String;
                    break;
                case Calculation.Database.PropertyType.Boolean:
                    result = UnboundColumnType.Boolean;
                    break;
                case Calculation.Database.PropertyType.Link:
                    break;
                case Calculation.Database.PropertyType.LinkList:
                    break;
                case Calculation.Database.PropertyType.DateTime:
                    result = UnboundColumnType.DateTime;
                    break;
                case Calculation.Database.PropertyType.Date:
                    result = UnboundColumnType.DateTime;
                    break;
                case Calculation.Database.PropertyType.Time:
                    break;
                case Calculation.Database.PropertyType.TimeZone:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Показывается ли столбик с checkbox в первом столбике грида
        /// </summary>
        public bool ShowCheck
        {
            // True once CreateColumns has built the "_Check" column in the main view;
            // CheckedHandles and CheckedObjects return nothing before that.
            get { return this.ColumnView != null && this.ColumnView.Columns["_Check"] != null; }
        }
        /// <summary>
        /// Rebuilds one view's columns from scratch. It collects, in order, a band for the service
        /// columns (banded views only), the service columns, one column per visible filter field,
        /// one per extra Prop, and the prebuilt user columns; then adds them to the view and bands,
        /// attaches summaries, and applies grouping and sorting from the filter and comparer.
        /// </summary>
        protected virtual void CreateColumns(DevExpress.XtraGrid.Views.Base.ColumnView view,
            bool createTypeColumn, bool createStatusColumn, bool createCheckColumn, BaseObjectLinkColumnFilter filter, IComparer<DBObject> comparer,
            List<ColumnInfo> userColumns)
        {
            OnBeforeCreateColumns();
            
            (view as DevExpress.XtraGrid.Views.Grid.GridView).GroupSummary.Clear();
            view.Columns.Clear();
            if (view is DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)
            {
                (view as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView).Bands.Clear();
            }

            bool isBanded = view is DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;

            List<DevExpress.XtraGrid.Columns.GridColumn> currentColumns = new List<GridColumn>();
            // In banded views a placeholder whose Prop has IsGroup becomes a left-frozen band 24
            // pixels wide per enabled service column, and the service columns that follow go into
            // it. Example: type, status and check columns give a 72-pixel band. The placeholder
            // column itself is not added to the view.
            if (isBanded && (createTypeColumn || createStatusColumn || createCheckColumn))
            {
                GridColumn stateColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                stateColumn.Width = 0;
                if (createTypeColumn)
                    stateColumn.Width += 24;
                if (createStatusColumn)
                    stateColumn.Width += 24;
                if (createCheckColumn)
                    stateColumn.Width += 24;

                stateColumn.Name = "_RowImageStateBand";
                stateColumn.OptionsColumn.FixedWidth = true;
                Prop prop = new Prop("_RowImageStateBand", "  ", false);
                prop.IsGroup = true;
                prop.Frozen = FrozenType.Left;
                stateColumn.Tag = prop;
                currentColumns.Add(stateColumn);
            }

            // Check column: editable, filtered by display text, unsortable, unprintable and fixed
            // left; its value is unbound and kept in RowTag.CheckedState.
            if (createCheckColumn)
            {
                GridColumn stateColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                stateColumn.Width = 24;
                stateColumn.Name = "_Check";
                stateColumn.FieldName = "_Check";
                stateColumn.Caption = "";
                stateColumn.OptionsColumn.AllowEdit = true;
                stateColumn.OptionsColumn.ShowCaption = false;
                stateColumn.OptionsColumn.AllowSize = false;
                stateColumn.OptionsColumn.FixedWidth = true;
                stateColumn.OptionsFilter.AllowAutoFilter = true;
                stateColumn.OptionsFilter.AllowFilter = true;
                stateColumn.OptionsColumn.Printable = DefaultBoolean.False;
                stateColumn.FilterMode = ColumnFilterMode.DisplayText;
                stateColumn.ColumnEdit = new RepositoryItemCheckEdit();
                stateColumn.Fixed = FixedStyle.Left;
                stateColumn.UnboundType = UnboundColumnType.Object;
                stateColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
                stateColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                currentColumns.Add(stateColumn);
            }

            // Row image column: picture only, and not editable, filterable, sortable or printable.
            if (createTypeColumn)
            {
                GridColumn stateColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                stateColumn.Width = 24;
                stateColumn.Name = "_RowImage";
                stateColumn.FieldName = "_RowImage";
                stateColumn.Caption = "";
                stateColumn.OptionsColumn.ShowCaption = false;
                stateColumn.OptionsColumn.AllowSize = false;
                stateColumn.OptionsColumn.FixedWidth = true;
                stateColumn.OptionsFilter.AllowAutoFilter = false;
                stateColumn.OptionsFilter.AllowFilter = false;
                stateColumn.OptionsColumn.AllowEdit = false;
                stateColumn.OptionsColumn.Printable = DefaultBoolean.False;
                stateColumn.ColumnEdit = new RepositoryItemPictureEdit();
                stateColumn.Fixed = FixedStyle.Left;
                stateColumn.UnboundType = UnboundColumnType.Object;
                stateColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
                stateColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                currentColumns.Add(stateColumn);
            }

            if (createStatusColumn)
            {
                GridColumn resultColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                // Starts at the current statusWidth; OnPaint widens it once row tags report wider
                // state images.
                resultColumn.Width = statusWidth;
                resultColumn.Name = "_State";
                resultColumn.FieldName = "_State";
                resultColumn.Caption = " ";
                
                resultColumn.OptionsColumn.AllowEdit = false;
                resultColumn.OptionsColumn.AllowSize = false;
                resultColumn.OptionsColumn.FixedWidth = true;
                resultColumn.OptionsFilter.AllowAutoFilter = false;
                resultColumn.OptionsFilter.AllowFilter = false;
                resultColumn.OptionsColumn.Printable = DefaultBoolean.False;
                resultColumn.Fixed = FixedStyle.Left;
                resultColumn.UnboundType = UnboundColumnType.Object;
                resultColumn.ColumnEdit = new RepositoryItemPictureEdit() { PictureAlignment = ContentAlignment.MiddleLeft };
                resultColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
                currentColumns.Add(resultColumn);
            }

            // Indexed by GroupIndex so group levels come out in group order whatever the field
            // order; gaps stay null and are removed before use.
            GridColumnSortInfo[] columnsToSort = new GridColumnSortInfo[0];
            bool comparerSorted = false;

            ObjectsGridViewComparer objectComparer = comparer as ObjectsGridViewComparer;
            
            if (filter != null)
            {
                // With an ObjectBase FilterObject and no comparer given, a comparer is built from
                // the chapter's sort name and direction. It only lives in this call; the Comparer
                // property is not changed.
                if (FilterObject is ObjectBase && comparer == null)
                {
                    BaseChapter chap = FilterChapter;
                    if (chap != null && chap.SortName != string.Empty && chap.SortName != null)
                    {
                        comparer = new ObjectsGridViewComparer(chap.Direction, chap.SortName, true);
                        objectComparer = comparer as ObjectsGridViewComparer;
                    }
                }

                foreach (Prop prop in filter.VisibleFields)
                {
                    string name = prop.ToString();
                    string name2 = prop.KeySecond;
                    if (prop.Caption == string.Empty)
                        prop.Caption = GetPropCaption(name);
                    
                    
                    GridColumn resultColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                    if (prop.EnableEdit.HasValue)
                    {
                        resultColumn.OptionsColumn.AllowEdit = prop.EnableEdit.Value;
                    }
                    else
                    {
                        resultColumn.OptionsColumn.AllowEdit = EnableEditing;
                    }
                    resultColumn.Visible = prop.Visible;
                    resultColumn.Name = prop.Name;
                    // Columns are unbound: FieldName is the Prop key, by which
                    // CustomUnboundColumnData and the cell tags locate the value.
                    resultColumn.FieldName = prop.Key;
                    resultColumn.Tag = prop;
                    resultColumn.Caption = prop.Caption;
                    resultColumn.UnboundType = GetColumnType(prop);
                    // Level places the column on a row inside its band for multi-row banded
                    // layouts.
                    if (isBanded)
                        (resultColumn as DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn).RowIndex = prop.Level;

                    resultColumn.OptionsColumn.AllowGroup = DefaultBoolean.True;
                    // Manual sorting is allowed unless an ObjectsGridViewComparer with
                    // EnableManualSort off is in charge.
                    if (objectComparer == null || objectComparer.EnableManualSort)
                        resultColumn.OptionsColumn.AllowSort = DefaultBoolean.True;
                    else
                        resultColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
                    resultColumn.FilterMode = ColumnFilterMode.DisplayText;
                    // The cast relies on FrozenType and FixedStyle sharing numeric values.
                    if (prop.Frozen != FrozenType.None)
                        resultColumn.Fixed = (FixedStyle)prop.Frozen;
                    resultColumn.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains ;

                    // A known type for the full key sets unbound type and filter mode; a known
                    // type for the second key, other than ".O", then overrides it.
                    if (PropTypes.ContainsKey(name))
                    {
                        PropertyType pt = PropTypes[name];
                        switch (pt)
                        {
                            case PropertyType.LinkList:
                            case PropertyType.Link:
                            case PropertyType.String: resultColumn.FilterMode = ColumnFilterMode.DisplayText; break;
                        }

                        resultColumn.UnboundType = GetColumnType(pt);
                        
                    }
                    if (name2 != ".O" && PropTypes.ContainsKey(name2))
                    {
                        PropertyType pt = PropTypes[name2];
                        switch (pt)
                        {
                            case PropertyType.LinkList:
                            case PropertyType.Link:
                            case PropertyType.String: resultColumn.FilterMode = ColumnFilterMode.DisplayText; break;
                        }
                        resultColumn.UnboundType = GetColumnType(pt);
                    }

                    // Grouped field: its sort info goes into the slot of its GroupIndex, growing
                    // the array as needed. Example: fields with GroupIndex 1 and then 0 fill slots
                    // 1 and 0, giving group order 0, 1.
                    if (prop.GroupIndex >= 0)
                    {
                        if (columnsToSort.Length <= prop.GroupIndex)
                            Array.Resize(ref columnsToSort, prop.GroupIndex + 1);

                        columnsToSort[prop.GroupIndex] = new GridColumnSortInfo(resultColumn, DevExpress.Data.ColumnSortOrder.Ascending);
                        resultColumn.GroupIndex = prop.GroupIndex;
                    }

                    if (prop.Caption == string.Empty)
                    { 
                        resultColumn.Caption = resultColumn.Name;
                    }
                    // Custom sort mode routes each comparison through CustomColumnSort.
                    resultColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;

                    // Header color tells link properties from the object's own properties.
                    if (prop.LinkProp)
                        resultColumn.AppearanceHeader.BackColor = Color.LightSteelBlue;
                    else
                       resultColumn.AppearanceHeader.BackColor = Color.Bisque;
                    // Saved widths above 1 are fixed pixel widths; 1 or less means a flexible
                    // column, its width truncated (0.5 becomes 0) for the grid to stretch. Fields
                    // without a saved width get a fixed DefaultColumnWidth.
                    if (filter.ColumnsWidths.ContainsKey(name))
                    {
                        double width = filter.ColumnsWidths[name];
                        if (width > 1)
                        {
                            resultColumn.Width = (int)width;
                            resultColumn.OptionsColumn.FixedWidth = true;
                        }
                        else
                        {
                            resultColumn.OptionsColumn.FixedWidth = false;
                            resultColumn.Width = (int)width;
                        }
                    }
                    else
                    {
                        resultColumn.OptionsColumn.FixedWidth = true;
                        resultColumn.Width = DefaultColumnWidth;
                    }
                    currentColumns.Add(resultColumn);
                }
                // Extra props from UserProps and the CustomGridViewer follow the filter fields.
                // They sort by value through the grid itself, and their width follows the same
                // above-1 rule using Prop.Width.
                List<Prop> additionalProperties = new List<Prop>();
                additionalProperties.AddRange(UserProps);
                if (CustomGridViewer != null)
                {
                    additionalProperties.AddRange(CustomGridViewer.GetUserProps());
                }
                foreach (Prop prop in additionalProperties)
                {
                    string propertyName = prop.ToString();
                    if (prop.Caption == string.Empty)
                        prop.Caption = GetPropCaption(propertyName);
                    
                    GridColumn resultColumn = isBanded ? new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn() : new GridColumn();
                    if (prop.EnableEdit.HasValue)
                    {
                        resultColumn.OptionsColumn.AllowEdit = prop.EnableEdit.Value;
                    }
                    else
                    {
                        resultColumn.OptionsColumn.AllowEdit = EnableEditing;
                    }

                    resultColumn.Name = prop.Name;
                    resultColumn.Visible = prop.Visible;
                    resultColumn.FieldName = prop.Key;
                    resultColumn.Tag = prop;
                    resultColumn.Caption = prop.Caption;
                    resultColumn.UnboundType = UnboundColumnType.Object;
                    resultColumn.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
                    resultColumn.OptionsColumn.AllowGroup = DefaultBoolean.True;
                    
                    if (objectComparer == null || objectComparer.EnableManualSort)
                        resultColumn.OptionsColumn.AllowSort = DefaultBoolean.True;
                    else
                        resultColumn.OptionsColumn.AllowSort = DefaultBoolean.False;

                    if (prop.Frozen != FrozenType.None)
                        resultColumn.Fixed = (FixedStyle)prop.Frozen;
                    if (prop.Caption == string.Empty)
                        resultColumn.Caption = resultColumn.Name;
                    resultColumn.SortMode = ColumnSortMode.Value;
                    if (prop.LinkProp)
                        resultColumn.AppearanceHeader.BackColor = Color.LightSteelBlue;
                    else
                        resultColumn.AppearanceHeader.BackColor = Color.Bisque;
                    double columnWidth = prop.Width;
                    if (columnWidth > 1)
                    {
                        resultColumn.Width = (int)columnWidth;
                        resultColumn.OptionsColumn.FixedWidth = true;
                    }
                    else
                    {
                        resultColumn.OptionsColumn.FixedWidth = false;
                        resultColumn.Width = (int)columnWidth;
                    }
                    currentColumns.Add(resultColumn);
                }
            }
            if (userColumns != null)
            {
                foreach (ColumnInfo colInfo in userColumns)
                {
                    // Insert position is ColumnInfo.Index clamped to the current count, so later
                    // insertions shift earlier ones. Example: with 5 columns, Index 2 goes third
                    // and Index 9 is appended. Entries whose Column is not a GridColumn are
                    // skipped.
                    int index = currentColumns.Count;
                    if (colInfo.Column is GridColumn)
                    {
                        DevExpress.XtraGrid.Columns.GridColumn column3 = (colInfo.Column as DevExpress.XtraGrid.Columns.GridColumn);
                        if (colInfo.Index < index)
                            index = colInfo.Index;
                        currentColumns.Insert(index, column3);
                    }
                }
            }
            // Turns false as soon as any added band or column is flexible; at the last column the
            // view's ColumnAutoWidth is set to the opposite, so one flexible column makes the
            // columns stretch to the view width.
            bool fixedWidth = true;
            GridBand currentColumnBand = null;
            for (int i = 0; i < currentColumns.Count; i++)
            {
                GridColumn column = currentColumns[i];
                Prop prop = column.Tag as Prop;
                if (prop != null)
                {
                    // Footer summary for Column or Both; the footer is switched on as soon as one
                    // exists. The SummaryItemType cast relies on matching enum values.
                    if (prop.SumType == SumType.Column || prop.SumType == SumType.Both)
                    {
                        GridColumnSummaryItem item = new GridColumnSummaryItem((DevExpress.Data.SummaryItemType)prop.SummaryItemType, column.FieldName, prop.SummaryDisplayFormat);
                        column.Summary.Add(item);
                        item.Format = new MyFormat();
                        (view as DevExpress.XtraGrid.Views.Grid.GridView).OptionsView.ShowFooter = true;
                    }
                    // Group summary for Group or Both, shown in the group footer under this
                    // column; group footers are then always visible.
                    if (prop.SumType == SumType.Group || prop.SumType == SumType.Both)
                    {
                        DevExpress.XtraGrid.GridGroupSummaryItem item = new DevExpress.XtraGrid.GridGroupSummaryItem();
                        item.FieldName = column.FieldName;
                        item.SummaryType = (DevExpress.Data.SummaryItemType)prop.SummaryItemType;
                        item.DisplayFormat = prop.SummaryDisplayFormat;
                        item.ShowInGroupColumnFooter = column;
                        item.Format = new MyFormat();
                        (view as DevExpress.XtraGrid.Views.Grid.GridView).GroupSummary.Add(item);
                        (view as DevExpress.XtraGrid.Views.Grid.GridView).OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
                    }
                }
                // A group Prop opens a new band, and the ordinary columns after it join that band
                // until the next one. This requires a banded view.
                if (prop != null && prop.IsGroup)
                {
                    GridBand band = new GridBand();
                    band.Caption = prop.Caption;
                    band.Visible = prop.Visible;
                    band.Name = prop.Name;
                    band.Width = column.Width;
                    band.OptionsBand.FixedWidth = column.OptionsColumn.FixedWidth;
                    (view as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView).Bands.Add(band);
                    currentColumnBand = band;
                    if (!column.OptionsColumn.FixedWidth)
                    {
                        fixedWidth = false;
                    }
                    if (prop.Frozen != FrozenType.None)
                        band.Fixed = (FixedStyle)prop.Frozen;
                }
                else
                {
                    // In a banded view, columns before the first band belong to no band.
                    if (currentColumnBand != null)
                        currentColumnBand.Columns.Add(column as DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn);
                    view.Columns.Add(column);
                    if (!column.OptionsColumn.FixedWidth)
                    {
                        fixedWidth = false;
                    }
                    if (i == currentColumns.Count - 1)
                    {
                        (view as DevExpress.XtraGrid.Views.Grid.GridView).OptionsView.ColumnAutoWidth = !fixedWidth;
                    }
                    // Visible order follows the list position; band entries use positions too, so
                    // numbers can skip but the order is kept.
                    column.VisibleIndex = i;
                    if (prop != null)
                        column.Visible = prop.Visible;
                    else
                        column.Visible = true;

                    // Only an ObjectsGridViewComparer names a sort column.
                    if (objectComparer != null && column.Name == objectComparer.ColumnName)
                    {
                        comparerSorted = true;
                        if (objectComparer.Direction == ListSortDirection.Ascending)
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                        else
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                        // The comparer's sort column is appended after the group levels.
                        Array.Resize(ref columnsToSort, columnsToSort.Length + 1);
                        columnsToSort[columnsToSort.Length - 1] = new GridColumnSortInfo(column, column.SortOrder);
                    }
                }
            }
            List<GridColumnSortInfo> sortInfos = new List<GridColumnSortInfo>();

            foreach (GridColumnSortInfo sortInfo in columnsToSort)
            {
                if (sortInfo != null)
                    sortInfos.Add(sortInfo);
            }
            columnsToSort = sortInfos.ToArray();

            // When a comparer column was added, the last sort info is the plain sort column and
            // every one before it is a group level; otherwise every sort info is a group level.
            // Example: two groups plus a sort column gives GroupCount 2. With only a comparer
            // column, that column is used for sorting and nothing is grouped.
            int groupCount = comparerSorted ? columnsToSort.Length - 1 : columnsToSort.Length;
            view.SortInfo.GroupCount = groupCount;

            view.GroupCount = groupCount;
            // Replaces all sort settings at once; the first groupCount entries become group
            // levels.
            view.SortInfo.ClearAndAddRange(columnsToSort, groupCount);

            OnAfterCreateColumns();
        }

        /// <summary>
        /// True only when both filters exist, match field by field in key, width, index, level and
        /// caption, and each non-group field of the last filter still has a column in the main
        /// view. Used by CreateColumns to skip unchanged rebuilds.
        /// </summary>
        bool CompareFilters()
        {
            bool result = true;
            if (lastfilter == null || filter == null)
                return false;
            if (lastfilter.VisibleFields.Count != filter.VisibleFields.Count)
            {
                return false;
            }
            for (int index = 0; index < lastfilter.VisibleFields.Count; index++)
            {
                Prop lastPrp = lastfilter.VisibleFields[index];
                Prop prop = filter.VisibleFields[index];
                if (!lastPrp.IsGroup && this.Columns.ColumnByFieldName(lastPrp.Key) == null)
                {
                    return false;
                }
                if (lastPrp.Key != prop.Key || lastPrp.Width != prop.Width || lastPrp.Index != prop.Index ||
                    lastPrp.Level != prop.Level || lastPrp.Caption != prop.Caption)
                {
                    return false;
                }
            }
            return result;
        }
        /// <summary>
        /// Создает колонки
        /// </summary>
        public void RecreateColumns()
        {
            // Forces a rebuild: lastfilter is cleared so CompareFilters reports a change, and the
            // work runs inside init and selection batches on the main view.
            if (this.ColumnView != null)
            {
                (this as System.ComponentModel.ISupportInitialize).BeginInit();
                this.ColumnView.BeginSelection();
                this.ColumnView.BeginInit();
            }
            lastfilter = null;
            CreateColumns();
            if (this.ColumnView != null)
            {
                this.ColumnView.EndInit();
                this.ColumnView.EndSelection();
                (this as System.ComponentModel.ISupportInitialize).EndInit();
            }
        }
        /// <summary>
        /// Создает колонки
        /// </summary>
        public void CreateColumns()
        {
            // Compared before lastfilter is updated, so the check is against the previous call.
            // lastfilter is only replaced by a filter with visible fields.
            bool filtersEqual = CompareFilters();
            if (_filter != null && _filter.VisibleFields != null && _filter.VisibleFields.Count != 0)
                lastfilter = _filter;
            // Skipped only when nothing could change the result: equal filters, no pending flag,
            // no extra props and no custom viewer.
            if (filtersEqual && !needCreateColumns && UserProps.Count == 0 && CustomGridViewer == null)
                return;
            // Reading Filter may load it; captions are refreshed before columns take them.
            UpdateFilter(Filter);
            needCreateColumns = false;
            // LockSelected keeps width and grouping events raised while columns are built from
            // being saved; ResetTags drops tags built for the old columns; SuspendRefresh keeps
            // paints and Refresh out until all views are rebuilt. The finally releases both
            // counters even if a view fails.
            LockSelected();
            ResetTags();
            try
            {
                SuspendRefresh();
                foreach (KeyValuePair<string, DevExpress.XtraGrid.Views.Base.ColumnView> pair in views)
                {
                    CreateColumns(pair.Value, createTypeColumn, createStatusColumn, createCheckColumn, Filter,
                        Comparer, UserColumns);
                }
            }
            finally
            {
                ResumeRefresh();
                UnLockSelected();
            }
        }

        int lockSelected = 0;

        /// <summary>
        /// Вернет true, если выделение было отменено
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool LockedSelected
        {
            // True during CreateColumns and the SelectedHandles and SelectedObjects setters; the
            // width and grouping handlers do not save then.
            get { return lockSelected > 0; }
        }

        public void LockSelected()
        {
            lockSelected++;
        }

        public void UnLockSelected()
        {
            // Never goes below zero.
            if (lockSelected > 0)
                lockSelected--;
        }

        bool lockFilter = false;

        public bool LockFilter
        {
            get
            {
                return lockFilter;
            }
            set
            {
                lockFilter = value;
            }
        }


        public void ShowSearchBox(string searchString)
        {
            (this.CurrentView as DevExpress.XtraGrid.Views.Grid.GridView).ShowFindPanel();
        }

        public virtual void GetEditValue()
        {
        }

        #region ValueChanged & ValueChanging
        /// <summary>
        /// Возникает при изменении значения
        /// </summary>
        public event ValueChangingEventHandler ValueChanging;
        /// <summary>
        /// Возникает при изменении значения
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        /// <summary>
        /// Вызывает событие события ValueChanging
        /// </summary>
        /// <param name="e">
        /// Аргументы события
        /// </param>
        protected virtual void OnValueChanging(ValueChangingEventArgs e)
        {
            // ValueChanging first, then Changed, which is raised even when a listener cancels the
            // change.
            if (ValueChanging != null)
            {
                ValueChanging(this, e);
            }
            if (changed != null)
                changed(this, EventArgs.Empty);
        }
        /// <summary>
        /// Вызывает событие события ValueChanged
        /// </summary>
        /// <param name="e">
        /// Аргументы события
        /// </param>
        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // A new Link is attached to its row's links if missing and given an id: in Manual edit
            // mode a negated generated id plus the current user's id as UserId, otherwise the
            // generated id. Example: GenerateId returning 17 gives -17 in Manual mode. The id is
            // regenerated each time a still-new link changes. ValueChanged and Changed follow.
            if (e.Object is Calculation.Database.Link)
            {
                Calculation.Database.Link link = e.Object as Calculation.Database.Link;
                if (link.IsNew && !(link.Row as Database.Row).Links.Contains(link))
                {
                    (link.Row as Database.Row).AddLink(link);
                }
                if (link.IsNew)
                {
                    if (link.Row.EditMode == Database.EditMode.Manual)
                    {
                        link.Id = -link.GenerateId();
                        link.UserId = Database.DatabaseHelper.Connector.CurrentUser.Id;
                    }
                    else
                        link.Id = link.GenerateId();
                }
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Вызывает событие Changed
        /// </summary>
        /// <remarks>
        /// Вызов метода равносилен возбуждению события Changed
        /// </remarks>
        public virtual void OnChanged()
        {
            // Full Refresh before notifying, which also rebuilds all row tags.
            Refresh();
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Private backing delegate of Changed; OnValueChanging, OnValueChanged and OnChanged raise
        /// it.
        /// </summary>
        event System.EventHandler changed;
        /// <summary>
        /// Возникает при любом изменении, приводтщем к необходимости сохранения данных
        /// </summary>
        public event System.EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        event System.EventHandler changesApplyed;
        protected internal virtual void OnChangesApplyed()
        {
            if (changesApplyed != null)
                changesApplyed(this, EventArgs.Empty);
        }
        /// <summary>
        /// Возникает когда изменения сохранены
        /// </summary>
        public event System.EventHandler ChangesApplyed
        {
            add { changesApplyed += value; }
            remove { changesApplyed -= value; }
        }


        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (this.ColumnView is DevExpress.XtraGrid.Views.Grid.GridView)
            {
                (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).Appearance.Row.Font = this.Font;
            }
        }

        event System.EventHandler changesCanceled;
        protected internal virtual void OnChangesCanceled()
        {
            if (changesCanceled != null)
                changesCanceled(this, EventArgs.Empty);
        }
        /// <summary>
        /// Возникает когда изменения отменены
        /// </summary>
        public event System.EventHandler ChangesCanceled
        {
            add { changesCanceled += value; }
            remove { changesCanceled -= value; }
        }

        event System.EventHandler beforeCreateColumns;
        protected internal virtual void OnBeforeCreateColumns()
        {
            if (beforeCreateColumns != null)
                beforeCreateColumns(this, EventArgs.Empty);
        }
        /// <summary>
        /// Возникает перед созданием колонок
        /// </summary>
        public event System.EventHandler BeforeCreateColumns
        {
            add { beforeCreateColumns += value; }
            remove { beforeCreateColumns -= value; }
        }

        event System.EventHandler afterCreateColumns;
        protected internal virtual void OnAfterCreateColumns()
        {
            if (afterCreateColumns != null)
                afterCreateColumns(this, EventArgs.Empty);
        }
        /// <summary>
        /// Возникает после создания колонок
        /// </summary>
        public event System.EventHandler AfterCreateColumns
        {
            add { afterCreateColumns += value; }
            remove { afterCreateColumns -= value; }
        }
        #endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        /// <summary>
        /// While an editor is open, Escape closes it discarding the edit and Enter closes it
        /// posting the value; the key still goes to the base class afterwards. keyData must match
        /// exactly, so Shift+Enter or Ctrl+Escape do nothing here.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.ColumnView.IsEditing)
            {
                if (keyData == Keys.Escape)
                {
                    this.ColumnView.HideEditor();
                }
                if (keyData == Keys.Return)
                {
                    this.ColumnView.CloseEditor();
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessGridKeys(KeyEventArgs keys, bool onlyEvent)
        {
            return base.ProcessGridKeys(keys, onlyEvent);
        }
        #region ColumnWidthChanged

        /// <summary>
        /// Saves a width from DataGridView column arguments: a Fill column stores FillWeight / 100
        /// (a weight of 50 gives 0.5, which CreateColumns reads as flexible), other columns their
        /// pixel width. Skipped while LockedSelected.
        /// </summary>
        protected void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            Prop prop = e.Column.Tag as Prop;
            if (prop != null)
            {
                if (this.Filter != null && !LockedSelected)
                {
                    if (e.Column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                        Filter.ColumnsWidths[(prop).ToString()] = e.Column.FillWeight / 100;
                    else
                        Filter.ColumnsWidths[(prop).ToString()] = e.Column.Width;
                    SaveFilter();
                }
            }
        }

        #endregion

        /// <summary>
        /// While refresh is suspended nothing runs, not even the base paint. Otherwise each object
        /// in the data source gets a row tag before painting, so the style, text and tooltip
        /// handlers find one, and the "_State" width grows to fit. Example: statusWidth 24 and a
        /// tag needing 40 gives 44; a later tag needing 40 leaves 44.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (SuspendedRefresh)
                return;
            DBObjectList objs = DataSource as DBObjectList;
            if (objs != null)
            {
                foreach (DBObject row in objs)
                {
                    var nodeTag = GetRowTag(row);
                    if (nodeTag == null)
                        nodeTag = CreateRowTag(row);
                    var stateImageWidth = nodeTag.StateImageWidth;
                    if (statusWidth < stateImageWidth)
                        statusWidth = stateImageWidth + 4;
                    if (Columns["_State"] != null && Columns["_State"].Width != statusWidth)
                        Columns["_State"].Width = statusWidth;
                }
            }
            base.OnPaint(e);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraGrid.Columns.GridColumnCollection Columns
        {
            // Column lookups by field name, such as "_Check" and "_State", go to the main view.
            get
            {
                return this.ColumnView.Columns;
            }
        }

        public GridColumn KeyColumn
        {
            get
            {
                // First main-view column whose Name equals KeyColumnName; null when the name is
                // empty or matches nothing.
                if (this.KeyColumnName != string.Empty)
                    return (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).Columns.FirstOrDefault(x => x.Name == this.KeyColumnName);
                return null;
            }
        }

        string keyColumnName = "";

        /// <summary>
        /// Название колонки, в которой показывается основной объект для вставки его в общие данные
        /// </summary>
        public string KeyColumnName
        {
            get { return keyColumnName; }
            set { keyColumnName = value; }
        }

        bool multiSelect = false;

        public bool MultiSelect
        {
            get { return multiSelect; }
            set
            {
                // Main view at once; AddView applies it to views registered later.
                // FocusedRowChanged behaves differently in each mode.
                multiSelect = value;
                if (this.ColumnView is DevExpress.XtraGrid.Views.Grid.GridView)
                {
                    (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsSelection.MultiSelect = multiSelect;
                }
            }
        }
        /// <summary>
        /// Получает следующий видимый объект
        /// </summary>
        /// <param name="obj">
        /// Текущий объект
        /// </param>
        /// <returns></returns>
        public DBObject GetNextVisibleObject(DBObject obj)
        {
            // Object to data row handle, to visible index, to the next visible index, back to a
            // handle and its row. The result is null when there is no next row or it is not a
            // DBObject.
            int rowHandle1 = this.ColumnView.GetNextVisibleRow(this.ColumnView.GetVisibleIndex(GetRowHandle(obj)));
            int rowHandle2 = this.ColumnView.GetVisibleRowHandle(rowHandle1);
            return this.ColumnView.GetRow(rowHandle2) as DBObject;
        }

        /// <summary>
        /// Получает предыдущий видимый объект
        /// </summary>
        /// <param name="obj">
        /// Текущий объект
        /// </param>
        /// <returns></returns>
        public DBObject GetPrevVisibleObject(DBObject obj)
        {
            // Mirror of GetNextVisibleObject, stepping backward.
            int rowHandle1 = this.ColumnView.GetPrevVisibleRow(this.ColumnView.GetVisibleIndex(GetRowHandle(obj)));
            int rowHandle2 = this.ColumnView.GetVisibleRowHandle(rowHandle1);
            return this.ColumnView.GetRow(rowHandle2) as DBObject;
        }

        /// <summary>
        /// Выделяет все объекты в списке
        /// </summary>
        public virtual void SelectAll()
        {
            this.ColumnView.SelectAll();
        }

        internal int FindRowHandleByRowObject(DevExpress.XtraGrid.Views.Base.ColumnView view, object row)
        {
            // Linear search by Equals over data row handles 0 to DataRowCount - 1; int.MinValue
            // when the object is null or not found. Callers looping over objects pay this per
            // object.
            if (row != null)
            {
                for (int i = 0; i < view.DataRowCount; i++)
                    if (row.Equals(view.GetRow(i)))
                        return i;
            }
            return int.MinValue;
        }

        /// <summary>
        /// Without append, every row's mark is cleared first. Listed handles then get state; an
        /// empty list with append applies state to every row. Example: [] with append and state
        /// true checks all rows; [] without append clears all and sets nothing.
        /// </summary>
        internal void SetChecked(DevExpress.XtraGrid.Views.Base.ColumnView view, int[] handles, bool state, bool append)
        {
            DBObjectList list = view.DataSource as DBObjectList;
            if (list == null) return;
            if (!append)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int index = ColumnView.GetRowHandle(i);
                    view.SetRowCellValue(index, view.Columns["_Check"], false);
                }
            }
            if (handles.Length > 0 || !append)
            {
                foreach (int handle in handles)
                {
                    view.SetRowCellValue(handle, view.Columns["_Check"], state);
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int index = ColumnView.GetRowHandle(i);
                    view.SetRowCellValue(index, view.Columns["_Check"], state);
                }
            }
        }

        bool lockChecked = false;

        /// <summary>
        /// Same rules, matching objects to handles through FindRowHandleByRowObject. lockChecked
        /// suppresses CheckedChanged for each change made here, and the event is not raised
        /// afterwards.
        /// </summary>
        internal void SetChecked(DevExpress.XtraGrid.Views.Base.ColumnView view, object[] objs, bool state, bool append)
        {
            DBObjectList list = view.DataSource as DBObjectList;
            if (list == null) return;
            lockChecked = true;
            if (!append)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int index = ColumnView.GetRowHandle(i);
                    view.SetRowCellValue(index, view.Columns["_Check"], false);
                }
            }
            if (objs.Length > 0 || !append)
            {
                for (int j = 0; j < objs.Length; j++)
                {
                    object obj = objs[j];
                    int handle = FindRowHandleByRowObject(view, obj);
                    view.SetRowCellValue(handle, view.Columns["_Check"], state);
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int index = ColumnView.GetRowHandle(i);
                    view.SetRowCellValue(index, view.Columns["_Check"], state);
                }
            }
            lockChecked = false;
        }

        /// <summary>
        /// Replaces the selection in one batch; a single handle is also focused.
        /// </summary>
        protected void SetSelection(DevExpress.XtraGrid.Views.Base.ColumnView view, int[] handles)
        {
            view.BeginSelection();
            view.ClearSelection();
            foreach (int handle in handles)
            {
                if (handles.Length == 1)
                {
                    view.FocusedRowHandle = handle;
                    view.SelectRow(handle);
                }
                else view.SelectRow(handle);
            }
            view.EndSelection();
        }

        /// <summary>
        /// Object version: each object is located by scan and a single object is also focused; an
        /// empty array clears the selection and sets the focused handle to -1.
        /// </summary>
        protected void SetSelection(DevExpress.XtraGrid.Views.Base.ColumnView view, object[] objs)
        {
            view.BeginSelection();
            view.ClearSelection();
            if (objs.Length > 0)
            {
                foreach (object row in objs)
                {
                    int handle = FindRowHandleByRowObject(view, row);
                    if (objs.Length == 1)
                    {
                        view.FocusedRowHandle = handle;
                        view.SelectRow(handle);
                    }
                    else view.SelectRow(handle);
                }
            }
            else
            {
                view.FocusedRowHandle = -1;
            }
            view.EndSelection();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraGrid.Views.Grid.GridView GridView
        {
            // Main view as GridView; null for other view kinds.
            get
            {
                return this.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraGrid.Views.Base.ColumnView ColumnView
        {
            get
            {
                return this.MainView as DevExpress.XtraGrid.Views.Base.ColumnView;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraGrid.Views.Base.ColumnView CurrentView
        {
            get
            {
                // Focused view, which may be a detail view; editor and style handlers read rows
                // through it.
                return this.FocusedView as DevExpress.XtraGrid.Views.Base.ColumnView;
            }
        }

        /// <summary>
        /// Marshals to the UI thread synchronously when called from another thread. Skipped while
        /// refresh is suspended; otherwise, inside an update batch, it saves the view state, drops
        /// every row tag (check marks included), lets RefreshMainData reload data, refreshes the
        /// view and the control, then restores the state.
        /// </summary>
        public override void Refresh()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(Refresh));
            }
            else
            {
                if (!SuspendedRefresh)
                {
                    this.BeginUpdate();
                    try
                    {
                        RefreshHelper helper = null;
                        helper = new RefreshHelper(this, this.CurrentView as GridView, true, true, true, true);
                        if (helper != null) helper.SaveViewInfo();
                        ResetTags();
                        RefreshMainData();
                        (this.CurrentView as GridView).RefreshData();
                        base.Refresh();
                        if (helper != null) helper.LoadViewInfo();
                    }
                    finally
                    {
                        this.EndUpdate();
                    }
                }
            }
        }

        protected virtual void RefreshMainData()
        {
        }

        protected RowTag GetRowTag(DevExpress.XtraGrid.Views.Base.ColumnView view, int rowHandle)
        {
            DBObject obj = view.GetRow(rowHandle) as DBObject;
            return GetRowTag(obj);
        }

        /// <summary>
        /// Returns a row's cell tag, creating it on first request: a synthetic get-data request for
        /// that column goes to CustomUnboundColumnData, which is expected to fill the row tag, and
        /// GetCellTagEvent is raised for the new cell. Returns null when the row has no tag, for
        /// example before the first paint after ResetTags; it never creates row tags.
        /// </summary>
        protected CellTag GetCellTag(DevExpress.XtraGrid.Views.Base.ColumnView view, int rowHandle, string cellName)
        {
            DBObject obj = view.GetRow(rowHandle) as DBObject;
            RowTag tag = GetRowTag(obj);
            if (tag != null)
            {
                CellTag cell = tag.GetCellTag(cellName);
                if (cell == null)
                {
                    int index = view.GetDataSourceRowIndex(rowHandle);

                    CustomUnboundColumnData(new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs(view.Columns[cellName], index, obj, true));
                    cell = tag.GetCellTag(cellName);
                    OnGetCellTagEvent(new CellTagEventArgs(obj, tag, cell));
                }
                return cell;
            }
            else
                return null;
        }

        public override void BeginInit()
        {
            base.BeginInit();
            initCount++;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        public override void EndInit()
        {
            initCount--;
            base.EndInit();
        }

        public override void BeginUpdate()
        {
            base.BeginUpdate();
            updateCount++;
        }

        public override void EndUpdate()
        {
            updateCount--;
            base.EndUpdate();
        }

        /// <summary>
        /// Lookup only: a null object or one without a tag gives null.
        /// </summary>
        protected internal RowTag GetRowTag(Database.DBObject obj)
        {
            if (obj == null)
                return null;
            RowTag result = null;
            if (RowTags.TryGetValue(obj.ObjectId, out result))
                return result;
            else
                return null;
        }

        /// <summary>
        /// Builds a tag through GetAllRowTag, stores it under ObjectId replacing any older one, and
        /// widens the "_State" column if needed. A null object's tag is returned but not stored.
        /// </summary>
        protected RowTag CreateRowTag(Database.DBObject obj)
        {
            RowTag tag = GetAllRowTag(obj);
            if (RowTags == null)
                throw new NullReferenceException("RowTags");
            if (obj == null)
                return tag;
            RowTags[obj.ObjectId] = tag;

            var stateImageWidth = tag.StateImageWidth;
            if (statusWidth < stateImageWidth)
                statusWidth = stateImageWidth + 4;

            return tag;
        }

        public void ResetTags()
        {
            // Back to the default width and no tags; the next paint rebuilds them, so check marks
            // are lost.
            statusWidth = 24;
            RowTags.Clear();
        }

        protected void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
        }

        public event CellTagEventHandler GetAllRowTagEvent;

        /// <summary>
        /// One source handles a new row tag: subscribers to GetAllRowTagEvent, else
        /// CustomGridViewer, else the main form script through dynamic dispatch. Any script
        /// failure, including a missing method, is swallowed.
        /// </summary>
        protected virtual void OnGetAllRowTagEvent(CellTagEventArgs e)
        {
            if (GetAllRowTagEvent != null)
            {
                GetAllRowTagEvent(this, e);
            }
            else
            {
                if (CustomGridViewer != null)
                {
                    CustomGridViewer.OnGetAllRowTagEvent(e);
                }
                else
                {
                    try
                    {
                        dynamic d = FormManager.Instance.MainFormScript;
                        if (d != null)
                            d.OnGetAllRowTagEvent(e);
                        
                    }
                    catch
                    {
                    }
                    
                }
            }
        }

        public event CellTagEventHandler GetCellTagEvent;

        /// <summary>
        /// For "_State" cells of Rows: a chapter with ItemApplied colors the cell green when true
        /// and yellow when false, and a nonzero Color property overrides that with Color.FromArgb,
        /// which reads packed ARGB (-65536 is opaque red; a zero alpha byte is transparent). The
        /// unboxing casts need exactly bool and int values. The tag then goes to the first
        /// available handler, as for row tags.
        /// </summary>
        protected virtual void OnGetCellTagEvent(CellTagEventArgs e)
        {
            if (e.CellTag != null && e.CellTag.ColumnName == "_State")
            {
                if (e.Object is Database.Row)
                {
                    Database.Row row = (Database.Row)e.Object;
                    Database.ChapterElement ce = row.ChapterElement;
                    if (ce.Properties["ItemApplied"] != null)
                    {
                        if ((bool)row["ItemApplied"])
                        {
                            e.CellTag.BackColor = Color.LightGreen;
                        }
                        else
                            e.CellTag.BackColor = Color.Yellow;
                    }
                    if (row.PropertiesTemplates["Color"] != null)
                    {
                        int col = (int)row["Color"];
                        if (col != 0)
                        {
                            Color c = Color.FromArgb(col);
                            e.CellTag.BackColor = c;
                        }
                    }
                }
            }
            

            if (GetCellTagEvent != null)
            {
                GetCellTagEvent(this, e);
            }
            else
            {
                if (CustomGridViewer != null)
                {
                    CustomGridViewer.OnGetCellTagEvent(e);
                }
                else
                {
                    try
                    {
                        dynamic d = FormManager.Instance.MainFormScript;
                        if (d != null)
                            d.OnGetCellTagEvent(e);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds the sub-tags, widens statusWidth to StateImageSize times their count plus 4 when
        /// smaller (three sub-tags need 3 × StateImageSize + 4), then lets handlers adjust the new
        /// tag.
        /// </summary>
        protected virtual RowTag GetAllRowTag(Database.DBObject obj)
        {
            Dictionary<string, SubRowTag> nodeTags = GetRowTags(obj);
            if (nodeTags.Count > 0)
            {
                if (statusWidth < RowTag.StateImageSize * nodeTags.Count)
                    statusWidth = RowTag.StateImageSize * nodeTags.Count + 4;
            }
            RowTag tag = new RowTag(nodeTags, obj);
            OnGetAllRowTagEvent(new CellTagEventArgs(obj, tag, null));
            return tag;
        }

        /// <summary>
        /// Default: a single "Default" sub-tag with the empty image and no text.
        /// </summary>
        protected virtual Dictionary<string, SubRowTag> GetRowTags(Database.DBObject obj)
        {
            Dictionary<string, SubRowTag> result = new Dictionary<string, SubRowTag>();
            result.Add("Default", new SubRowTag(IxsafenIcons.EmptyImage, ""));
            return result;
        }

        /// <summary>
        /// Index in the data source list converted to a handle of the main view; -1 when the object
        /// is not listed. Needs a DBObjectList data source.
        /// </summary>
        public int GetRowHandle(DBObject obj)
        {
            int result = -1;
            int index = (DataSource as DBObjectList).IndexOf(obj);
            if (index != -1)
            {
                result = this.ColumnView.GetRowHandle(index);
            }
            return result;
        }

        public void ScrollToNode(DBObject obj)
        {
            // Focusing a row scrolls it into view; this overload uses the focused view, the handle
            // overload the main view.
            this.CurrentView.FocusedRowHandle = GetRowHandle(obj);
        }

        public void ScrollToNode(int rowHandle)
        {
            this.ColumnView.FocusedRowHandle = rowHandle;
        }

        bool setNodeStyle = true;

        /// <summary>
        /// When false, SetNodeStyle only colors rows whose tag has a BackColor.
        /// </summary>
        public bool SetNodesStyle
        {
            get
            {
                return setNodeStyle;
            }
            set
            {
                setNodeStyle = value;
            }
        }

        public object GetObject(int rowHandle)
        {
            return this.ColumnView.GetRow(rowHandle);
        }
        /// <summary>
        /// Выделенные объекты
        /// </summary>
        public int[] CheckedHandles
        {
            // Scans each view's DBObjectList and collects the handles of rows whose tag is
            // checked; rows without a tag count as unchecked. Empty without a "_Check" column.
            get
            {
                List<int> handles = new List<int>();
                if (ShowCheck)
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        DBObjectList list = view.DataSource as DBObjectList;
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                DBObject obj = list[i];
                                var rowTag = GetRowTag(obj);
                                if (rowTag != null)
                                {
                                    if (rowTag.CheckedState)
                                    {
                                        handles.Add(view.GetRowHandle(i));
                                    }
                                }
                            }
                        }
                    }
                }
                return handles.ToArray();
            }
            // Replaces the marks in every view (clear, then check the given handles) and runs a
            // full Refresh.
            set
            {
                try
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        SetChecked(view as DevExpress.XtraGrid.Views.Grid.GridView, value, true, false);
                    }
                }
                finally
                {
                    Refresh();
                }
            }
        }
        BaseChapter chapter = null;
        /// <summary>
        /// Раздел, к которому относится данный список
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual BaseChapter Chapter
        {
            // Chapter shown by this grid; read by UpdatePropsCaptions and by CustomColumnSort's
            // chapter step.
            get { return chapter; }
            set { chapter = value; }
        }

        Calculation.Controls.Interfaces.ICustomGridViewer customGridViewer;
        /// <summary>
        /// Supplies extra props and handles row and cell tags when no event subscriber does; while
        /// set, each CreateColumns call rebuilds.
        /// </summary>
        public Calculation.Controls.Interfaces.ICustomGridViewer CustomGridViewer
        {
            get { return customGridViewer; }
            set { customGridViewer = value; }
        }

        /// <summary>
        /// выделенные объекты
        /// </summary>
        public object[] CheckedObjects
        {
            // Same scan as CheckedHandles, returning the objects.
            get
            {
                List<object> objs = new List<object>();
                if (ShowCheck)
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        DBObjectList list = view.DataSource as DBObjectList;
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                DBObject obj = list[i];
                                var rowTag = GetRowTag(obj);
                                if (rowTag != null)
                                {
                                    if (rowTag.CheckedState)
                                    {
                                        objs.Add(obj);
                                    }
                                }
                            }
                        }
                    }
                }
                return objs.ToArray();
            }
            set
            {
                try
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        SetChecked(view, value, true, false);
                    }
                }
                finally
                {
                    // Redrawn only: Refresh would drop the row tags that hold the checks just set.
                    base.Refresh();
                }
            }
        }

        /// <summary>
        /// Template for painting header check boxes; DrawCheckBox creates view info and a painter
        /// from it on each call.
        /// </summary>
        DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit chkedit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();

        /// <summary>
        /// Paints a check glyph into the rectangle in black. The GraphicsCache wrapped around g is
        /// disposed after drawing.
        /// </summary>
        protected void DrawCheckBox(Graphics g, Rectangle r, bool Checked)
        {

            DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo viewInfo = chkedit.CreateViewInfo() as DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo;
            DevExpress.XtraEditors.Drawing.CheckEditPainter painter = chkedit.CreatePainter() as DevExpress.XtraEditors.Drawing.CheckEditPainter;

            viewInfo.EditValue = Checked;
            viewInfo.Bounds = r;
            viewInfo.PaintAppearance.ForeColor = Color.Black;
            viewInfo.CalcViewInfo(g);
            DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info = new DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs(viewInfo, new DevExpress.Utils.Drawing.GraphicsCache(g), r);
            painter.Draw(info);
            info.Cache.Dispose();
        }

        public object CurrentCellValue
        {
            get
            {
                // Value of the main view's focused cell.
                return this.ColumnView.GetRowCellValue(this.ColumnView.FocusedRowHandle, this.ColumnView.FocusedColumn);
            }
        }

        public List<CellTag> SelectedValues
        {
            get
            {
                // Tags of all selected cells of the main view; a row without a tag contributes
                // null.
                DevExpress.XtraGrid.Views.Base.GridCell[] cells = (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).GetSelectedCells();
                List<CellTag> result = new List<CellTag>();
                foreach (DevExpress.XtraGrid.Views.Base.GridCell cell in cells)
                {
                    result.Add(GetCellTag(this.ColumnView, cell.RowHandle, cell.Column.FieldName));
                }
                return result;
            }
        }

        protected int[] GetSelectedRows()
        {
            // Selection order when SelectionInOrder is on, otherwise the view's own selection.
            if (SelectionInOrder)
                return lastSelectionList.ToArray();
            return this.ColumnView.GetSelectedRows();
        }
        /// <summary>
        /// Выделенные объекты
        /// </summary>
        public int[] SelectedHandles
        {
            get
            {
                List<int> objs = new List<int>();
                int[] rows = GetSelectedRows() ;
                foreach (int handle in rows)
                {
                    objs.Add(handle);
                }
                return objs.ToArray();
            }
            set
            {
                // Applies the selection to every view while LockSelected is held.
                LockSelected();
                try
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        SetSelection(view, value);
                    }
                }
                finally
                {
                    UnLockSelected();
                }
            }
        }

        /// <summary>
        /// Выделенный объект, первый в диапазоне выделения
        /// </summary>
        public int SelectedHandle
        {
            get
            {
                // First of SelectedHandles, the earliest selected row when SelectionInOrder is on;
                // -1 with no selection. The setter selects and focuses one row.
                var res = SelectedHandles;
                if (res.Length > 0)
                    return res[0];
                return -1;
            }
            set
            {
                int[] values = new int[] { value };
                SelectedHandles = values;
            }
        }

        /// <summary>
        /// выделенные объекты
        /// </summary>
        public object[] SelectedObjects
        {
            get
            {
                // Rows of the selected handles in the main view, in selection order, skipping
                // nulls and duplicates.
                List<object> objs = new List<object>();
                int[] rows = GetSelectedRows();
                foreach (int handle in rows)
                {
                    object row = this.ColumnView.GetRow(handle);
                    if (row != null && !objs.Contains(row))
                    {
                        objs.Add(row);
                    }
                }
                return objs.ToArray();
            }
            set
            {
                LockSelected();
                try
                {
                    foreach (DevExpress.XtraGrid.Views.Base.ColumnView view in Views)
                    {
                        SetSelection(view, value);
                    }
                }
                finally
                {
                    UnLockSelected();
                }
            }
        }

        /// <summary>
        /// Выделенные строки в виде списка
        /// </summary>
        public List<int> SelectedRows
        {
            get
            {
                // A new list on each call; a null array gives an empty list.
                List<int> result = new List<int>();
                int[] rows = GetSelectedRows();
                if (rows != null)
                {
                    result.AddRange(rows);
                }
                return result;
            }
        }

        /// <summary>
        /// Указывает, нужно ли при сравножении объектов учитывать раздел 
        /// </summary>
        public CompareChaptersEnum СompareChapters { get => сompareChapters; set => сompareChapters = value; }

        /// <summary>
        /// Default keeps chapter ordering in CustomColumnSort subject to the GroupChapters option;
        /// No turns it off.
        /// </summary>
        private CompareChaptersEnum сompareChapters = CompareChaptersEnum.Default;

        /// <summary>
        /// Designer-style setup that makes a view named gridView1 the main view.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this;
            this.gridView1.Name = "gridView1";
            // 
            // IxsafenDXTreeGridView
            // 
            this.MainView = this.gridView1;
            this.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
