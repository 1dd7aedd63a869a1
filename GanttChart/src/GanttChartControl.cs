/*
 * A Windows Forms user control that hosts a GanttChartView together with two zoom sliders, a date
 * editor and a status strip. Nearly all of its public properties, methods and events forward
 * straight to the inner view, so the view owns the chart data and state. The sliders, the plus and
 * minus handlers and Shift or Control with the mouse wheel all end up changing XScale or YScale on
 * the view and then repainting. Picking a time in the date editor scrolls the view to it, and
 * scrolling the view repaints the status strip. On dispose, the view's headers, series and dates
 * are cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Runtime.InteropServices;

namespace GanttChart {
    /// <summary>
    /// IContainerControl is implemented explicitly at the end of the class, so it is only reachable
    /// through an interface reference.
    /// </summary>
    public class GanttChartControl : UserControl, IContainerControl {

        /// <summary>
        /// Win32 call that suspends or resumes drawing of a window; passing IntPtr.Zero resumes
        /// drawing.
        /// </summary>
        [DllImport("User32.DLL", EntryPoint = "LockWindowUpdate")]
        public extern static bool LockWindowUpdate(System.IntPtr hWnd);

        /// <summary>
        /// InitializeComponent must run first because every later line reads or wires the child
        /// controls it creates, and XScale and YScale read through ganttChartView.
        /// </summary>
        public GanttChartControl() {
            InitializeComponent();
            // Painting is done entirely in WM_PAINT into an off-screen buffer to avoid flicker,
            // and ResizeRedraw repaints the whole control on every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
            // The view gets a back-reference to this control.
            ganttChartView.GanttChartControl = this;
            // The sliders are seeded from the current scales: zH holds the slider position of
            // XScale (GetControlXScale), zV ten steps per unit; a YScale of 1.0 puts zV at 10.
            zH.EditValue = ganttChartView.GetControlXScale((int)(XScale * 1000));
            zV.EditValue = YScale * 10;
            // This subscription is removed again in Dispose.
            ganttChartView.MouseWheel += new MouseEventHandler(ganttChartView_MouseWheel);
            // The designer leaves GanttControl null, so the status strip gets its owner only here,
            // after InitializeComponent.
            statusControl.GanttControl = this;
        }
        /// <summary>
        /// The status strip tracks the view's scroll position, so it is repainted whenever the view
        /// scrolls by wheel.
        /// </summary>
        private void ganttChartView_MouseWheel(object sender, MouseEventArgs e) {
            statusControl.Refresh();
        }

        /// <summary>
        /// Shift with the wheel steps the horizontal zoom slider and Control with the wheel steps
        /// the vertical one. The slider's EditValueChanging handler then applies the new scale.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            // The Shift and Control checks compare the whole modifier set, so a combination such
            // as Shift+Control matches neither branch and the wheel does nothing here.
            if ((ModifierKeys == Keys.Shift) || (ModifierKeys == Keys.ShiftKey)) {
                // Each wheel event moves the slider by one step, whatever its size: a Delta of 240
                // still gives a single MoveRight, and a Delta of 0 moves nothing.
                if (e.Delta > 0) {
                    zH.MoveRight();
                }
                if (e.Delta < 0) {
                    zH.MoveLeft();
                }
            }
            if ((ModifierKeys == Keys.Control) || (ModifierKeys == Keys.ControlKey)) {
                if (e.Delta > 0) {
                    zV.MoveRight();
                }
                if (e.Delta < 0) {
                    zV.MoveLeft();
                }
            }
            // A plain wheel is forwarded to the view so it scrolls; modified wheels only move the
            // zoom sliders and never scroll.
            if (ModifierKeys == Keys.None) {
                ganttChartView.OnMouseWheelInternal(e);
            }
            // The base call still raises this control's own MouseWheel event for outside
            // subscribers, whichever branch ran above.
            base.OnMouseWheel(e);
        }

        #region Properties

        /// <summary>
        /// The date editor's handler compares its value against this property to decide whether to
        /// scroll.
        /// </summary>
        public DateTime CurrentTime {
            get {
                return ganttChartView.CurrentTime;
            }
            set {
                ganttChartView.CurrentTime = value;
            }
        }

        public DateTime TimeLinePoint {
            get {
                return ganttChartView.TimeLinePoint;
            }
            set {
                ganttChartView.TimeLinePoint = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowEmptyHeaders {
            get {
                return ganttChartView.ShowEmptyHeaders;
            }
            set {
                ganttChartView.ShowEmptyHeaders = value;
            }
        }

        /// <summary>
        /// Changed in 0.5 steps by the plus and minus handlers, and through the horizontal slider's
        /// mapping.
        /// </summary>
        public double XScale {
            get {
                return ganttChartView.XScale;
            }
            set {
                ganttChartView.XScale = value;
            }
        }

        /// <summary>
        /// The vertical slider drives this value in tenths, so its designer range of 10 to 40 gives
        /// scales from 1.0 to 4.0.
        /// </summary>
        public double YScale {
            get {
                return ganttChartView.YScale;
            }
            set {
                ganttChartView.YScale = value;
            }
        }

        /// <summary>
        /// The designer sets Start and End on the view to new DateTime(0).
        /// </summary>
        public DateTime Start {
            get {
                return ganttChartView.Start;
            }
            set {
                ganttChartView.Start = value;
            }
        }

        /// <summary>
        /// The view's dictionary is returned directly, so changes made by callers land in the
        /// view's data, and Dispose clears it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<DateTime, Element> Dates {
            get {
                return ganttChartView.Dates;
            }
        }

        public DateTime End {
            get {
                return ganttChartView.End;
            }
            set {
                ganttChartView.End = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Series> Series {
            get {
                return ganttChartView.Series;
            }
            set {
                ganttChartView.Series = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Header> Headers {
            get {
                return ganttChartView.Headers;
            }
            set {
                ganttChartView.Headers = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<GroupItem> Groups {
            get {
                return ganttChartView.Groups;
            }
            set {
                ganttChartView.Groups = value;
            }
        }

        public int HeaderWidth {
            get {
                return ganttChartView.HeaderWidth;
            }
            set {
                ganttChartView.HeaderWidth = value;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can read which headers the view reports as
        /// visible.
        /// </summary>
        internal List<Header> VisibleHeaders {
            get {
                return ganttChartView.VisibleHeaders;
            }
        }

        #endregion


        /// <summary>
        /// The caller's PaintEventArgs, including its Graphics, is handed to the view to build the
        /// chart.
        /// </summary>
        public void BuildChart(PaintEventArgs e) {
            ganttChartView.BuildChart(e);
        }

        #region Events

        /// <summary>
        /// Handlers are attached to and removed from the view's event, so the view decides when it
        /// fires and what it passes as sender.
        /// </summary>
        public event EventHandler SelectionChanged {
            add {
                ganttChartView.SelectionChanged += value;
            }
            remove {
                ganttChartView.SelectionChanged -= value;
            }
        }

        /// <summary>
        /// Like SelectionChanged, this is a pass-through to the view's event. Its arguments carry
        /// the changed item, as ItemChangedEventArgs below shows.
        /// </summary>
        public event ItemChangedEventHandler ItemChanged {
            add {
                ganttChartView.ItemChanged += value;
            }
            remove {
                ganttChartView.ItemChanged -= value;
            }
        }

        #endregion

        #region Functions

        public DateTime CreateKey(DateTime time) {
            // Truncates to the whole hour, dropping minutes and seconds: 14:37:52 becomes 14:00:00
            // on the same day.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
        }

        /// <summary>
        /// The cache is reset before repainting so the repaint does not reuse stale layout.
        /// </summary>
        public void RefreshAll() {
            ResetCache();
            Refresh();
        }

        /// <summary>
        /// The inner view is refreshed first, then this control and its child sliders and status
        /// strip.
        /// </summary>
        public override void Refresh() {
            ganttChartView.Refresh();
            base.Refresh();
        }

        #endregion

        public Header GetHeader(object key) {
            return ganttChartView.GetHeader(key);
        }

        public void ResetCache() {
            ganttChartView.ResetCache();
        }

        public int OffsetBody {
            get {
                return ganttChartView.OffsetBody;
            }
        }

        /// <summary>
        /// This overload returns a list for a rectangle, while the Point overload below returns a
        /// single BaseUI.
        /// </summary>
        public List<BaseUI> HitTest(Rectangle rect) {
            return ganttChartView.HitTest(rect);
        }

        public BaseUI HitTest(Point location) {
            return ganttChartView.HitTest(location);
        }

        public Header HeaderOnLine {
            get {
                return ganttChartView.HeaderOnLine;
            }
            set {
                ganttChartView.HeaderOnLine = value;
            }
        }

        public BaseItem ElementAtCursor {
            get {
                return ganttChartView.ElementAtCursor;
            }
            set {
                ganttChartView.ElementAtCursor = value;
            }
        }

        /// <summary>
        /// An overload by vertical pixel position, next to the one that looks a header up by key.
        /// </summary>
        public Header GetHeader(int y) {
            return ganttChartView.GetHeader(y);
        }

        public Header GetHeaderLineOnPoint(int point) {
            return ganttChartView.GetHeaderLineOnPoint(point);
        }

        public bool EnableChangeItemHeader {
            get {
                return ganttChartView.EnableChangeItemHeader;
            }
            set {
                ganttChartView.EnableChangeItemHeader = value;
            }
        }

        /// <summary>
        /// Read-only here, so the selection can only be changed through the view or ClearSelection.
        /// </summary>
        [Browsable(false)]
        public List<Element> MainSelected {
            get {
                return ganttChartView.MainSelected;
            }
        }

        /// <summary>
        /// The GoTo methods only forward to the view. The date editor handler uses GoToDateTime
        /// after updating CurrentTime.
        /// </summary>
        public void GoToDateTime(DateTime time) {
            ganttChartView.GoToDateTime(time);
        }

        public void GoToElement(Element elem) {
            ganttChartView.GoToElement(elem);
        }

        public void GoToHeader(Header h) {
            ganttChartView.GoToHeader(h);
        }

        public List<Element> GetAllElements() {
            return ganttChartView.GetAllElements();
        }

        public List<Element> GetHeaderElements(object key) {
            return ganttChartView.GetHeaderElements(key);
        }

        [Browsable(false)]
        public List<Header> SelectedHeaders {
            get {
                return ganttChartView.SelectedHeaders;
            }
        }

        [Browsable(false)]
        public List<Element> Selected {
            get {
                return ganttChartView.Selected;
            }
        }

        [Browsable(false)]
        public List<GroupItem> SelectedGroups {
            get {
                return ganttChartView.SelectedGroups;
            }
        }

        /// <summary>
        /// Passing null to the view clears the selection with no element excluded.
        /// </summary>
        public void ClearSelection() {
            ganttChartView.ClearSelection(null);
        }
        
        /// <summary>
        /// Holds flags for left, right and visibility; the misspelt Rigth is the public name and
        /// must stay as is for any callers.
        /// </summary>
        private class ButtonClass {
            private bool left = false;
            private bool rigth = false;
            /// <summary>
            /// Show starts true, while both side flags start false.
            /// </summary>
            private bool show = true;
            public bool Left {
                get {
                    return left;
                }
                set {
                    left = value;
                }
            }
            public bool Rigth {
                get {
                    return rigth;
                }
                set {
                    rigth = value;
                }
            }
            public bool Show {
                get {
                    return show;
                }
                set {
                    show = value;
                }
            }
        }

        #region Scale Events

        void bHMinus_Click(object sender, EventArgs e) {
            // The scale is never lowered from 0.5 or below, so repeated clicks cannot take it to
            // zero or negative.
            if (XScale > 0.5) XScale -= 0.5;
            // Refresh runs even when the scale was already at or below 0.5 and did not change.
            Refresh();
        }

        /// <summary>
        /// There is no upper bound here: each click adds 0.5, so 1.0 becomes 1.5 and then 2.0.
        /// </summary>
        void bHPlus_Click(object sender, EventArgs e) {
            XScale += 0.5;
            Refresh();
        }

        void bVPlus_Click(object sender, EventArgs e) {
            YScale += 0.5;
            Refresh();
        }

        void bVMinus_Click(object sender, EventArgs e) {
            // Same floor as the horizontal minus button: YScale stays above zero.
            if (YScale > 0.5) YScale -= 0.5;
            Refresh();
        }

        private void zH_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e) {
            // Horizontal slider positions map to a scale through the view and are divided by 1000,
            // so this slider is not linear like the vertical one.
            var xScale = ganttChartView.GetXScale((int)e.NewValue) / 1000.0;
            // This is an exact double comparison. If the mapped scale equals the current one,
            // nothing is set and no redraw happens.
            if (XScale != xScale) {
                XScale = xScale;
                Refresh();
            }
        }

        private void zV_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e) {
            // Vertical positions are tenths of a unit: position 25 gives a YScale of 2.5. The
            // scale is only set and the chart only redrawn when the value actually changes.
            if (YScale != ((int)e.NewValue) / 10.0) {
                YScale = ((int)e.NewValue) / 10.0;
                Refresh();
            }
        }

        #endregion

        #region IContainerControl Implementation

        /// <summary>
        /// Reports every activation as accepted and always returns this control as the active one,
        /// so focus requests from children are not redirected elsewhere.
        /// </summary>
        bool IContainerControl.ActivateControl(Control active) {
            return true;
        }

        /// <summary>
        /// The setter discards the value, and the getter returns this control.
        /// </summary>
        Control IContainerControl.ActiveControl {
            set {

            }
            get {
                return this;
            }
        }

        #endregion

        /// <summary>
        /// The chart only jumps when the picked time differs from the current one, so setting the
        /// same value again does not scroll.
        /// </summary>
        private void currentDateTime_EditValueChanged(object sender, EventArgs e) {
            // The handler returns early when EditValue is null or not a DateTime, for example when
            // the editor is cleared.
            if (!(currentDateTime.EditValue is DateTime)) return;
            var time = (DateTime)currentDateTime.EditValue;
            if (time != CurrentTime) {
                CurrentTime = time;
                // CurrentTime is set before the jump, so the view already has the new time when it
                // scrolls.
                GoToDateTime(CurrentTime);
            }
        }

        private void ganttChartView_Paint(object sender, PaintEventArgs e) {

        }

        private void statusControl_Paint(object sender, PaintEventArgs e) {

        }

        /// <summary>
        /// Keeps the status strip in step with scrollbar scrolling as well.
        /// </summary>
        private void ganttChartView_Scroll(object sender, ScrollEventArgs e) {
            statusControl.Refresh();
        }


        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
        }

        /// <summary>
        /// The wheel handler is detached and the shared collections are emptied so the view does
        /// not hold on to items after this control is gone. Headers, Series and Dates read through
        /// the view, so it must still exist at this point.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The standard designer pattern: the components container is only disposed on an
            // explicit Dispose, not from a finalizer.
            if (disposing && (components != null)) {
                components.Dispose();
            }

            // Removing with a new delegate instance works because delegates compare equal by
            // target and method.
            ganttChartView.MouseWheel -= new MouseEventHandler(ganttChartView_MouseWheel);
            Headers.Clear();
            Series.Clear();
            Dates.Clear();
            // ElementAtCursor is cleared on the view so it no longer references an item.
            ElementAtCursor = null;

            // The base Dispose runs last, after the view's collections have been cleared while the
            // view still exists.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The designer's container for components. It stays null unless the designer adds
        /// components, which is why Dispose checks for null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The vertical zoom slider. Its Minimum of 10, Maximum of 40 and SmallChange of 5 mean
        /// YScale moves in 0.5 steps from 1.0 to 4.0.
        /// </summary>
        internal GantTrackBarControl zV;
        /// <summary>
        /// The horizontal zoom slider, with a Minimum of 1. Its positions are not scales themselves
        /// but are turned into them through the view's GetXScale and GetControlXScale.
        /// </summary>
        internal GantTrackBarControl zH;
        /// <summary>
        /// A narrow strip on the left edge that is repainted on every wheel or scroll of the view.
        /// </summary>
        internal StatusControl statusControl;
        /// <summary>
        /// The date editor, shown and edited in the general "g" format. Changing it scrolls the
        /// view.
        /// </summary>
        internal DevExpress.XtraEditors.DateEdit currentDateTime;
        /// <summary>
        /// The inner chart view that every forwarding member reads.
        /// </summary>
        private GanttChartView ganttChartView;

        /// <summary>
        /// Each BeginInit is paired with an EndInit and layout is suspended until the end. Controls
        /// added earlier sit above later ones in z-order, so the editor, sliders and status strip
        /// overlay the view, which is docked to fill.
        /// </summary>
        private void InitializeComponent() {
            this.currentDateTime = new DevExpress.XtraEditors.DateEdit();
            this.statusControl = new GanttChart.StatusControl();
            this.zH = new GanttChart.GantTrackBarControl();
            this.zV = new GanttChart.GantTrackBarControl();
            this.ganttChartView = new GanttChart.GanttChartView();
            ((System.ComponentModel.ISupportInitialize)(this.currentDateTime.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.currentDateTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zH.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zV)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zV.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // currentDateTime
            // 
            this.currentDateTime.EditValue = new System.DateTime(2015, 9, 30, 0, 0, 0, 0);
            this.currentDateTime.Location = new System.Drawing.Point(25, 29);
            this.currentDateTime.Name = "currentDateTime";
            this.currentDateTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.currentDateTime.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.currentDateTime.Properties.DisplayFormat.FormatString = "g";
            this.currentDateTime.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.currentDateTime.Properties.EditFormat.FormatString = "g";
            this.currentDateTime.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.currentDateTime.Size = new System.Drawing.Size(111, 20);
            this.currentDateTime.TabIndex = 4;
            this.currentDateTime.EditValueChanged += new System.EventHandler(this.currentDateTime_EditValueChanged);
            // 
            // statusControl
            // 
            this.statusControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.statusControl.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.statusControl.GanttControl = null;
            this.statusControl.Location = new System.Drawing.Point(0, 80);
            this.statusControl.Name = "statusControl";
            this.statusControl.Size = new System.Drawing.Size(18, 423);
            this.statusControl.TabIndex = 3;
            this.statusControl.Paint += new System.Windows.Forms.PaintEventHandler(this.statusControl_Paint);
            // 
            // zH
            // 
            this.zH.EditValue = 5;
            this.zH.Location = new System.Drawing.Point(25, 0);
            this.zH.Name = "zH";
            this.zH.Properties.AllowFocused = false;
            this.zH.Properties.LargeChange = 10;
            this.zH.Properties.Middle = 5;
            this.zH.Properties.Minimum = 1;
            this.zH.Properties.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownLeft;
            this.zH.Size = new System.Drawing.Size(111, 23);
            this.zH.TabIndex = 2;
            this.zH.Value = 5;
            this.zH.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.zH_EditValueChanging);
            // 
            // zV
            // 
            this.zV.EditValue = 10;
            this.zV.Location = new System.Drawing.Point(0, 12);
            this.zV.Name = "zV";
            this.zV.Properties.AllowFocused = false;
            this.zV.Properties.LargeChange = 10;
            this.zV.Properties.Maximum = 40;
            this.zV.Properties.Middle = 5;
            this.zV.Properties.Minimum = 10;
            this.zV.Properties.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.zV.Properties.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownLeft;
            this.zV.Properties.SmallChange = 5;
            this.zV.Size = new System.Drawing.Size(23, 65);
            this.zV.TabIndex = 1;
            this.zV.Value = 10;
            this.zV.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.zV_EditValueChanging);
            // 
            // ganttChartView
            // 
            this.ganttChartView.AutoScroll = true;
            this.ganttChartView.AutoScrollMinSize = new System.Drawing.Size(400, 80);
            this.ganttChartView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ganttChartView.EnableChangeItemHeader = true;
            this.ganttChartView.End = new System.DateTime(((long)(0)));
            this.ganttChartView.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.ganttChartView.HeaderWidth = 400;
            this.ganttChartView.Location = new System.Drawing.Point(0, 0);
            this.ganttChartView.Name = "ganttChartView";
            this.ganttChartView.Size = new System.Drawing.Size(657, 503);
            this.ganttChartView.Start = new System.DateTime(((long)(0)));
            this.ganttChartView.TabIndex = 5;
            this.ganttChartView.TimeLinePoint = new System.DateTime(((long)(0)));
            this.ganttChartView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ganttChartView_Scroll);
            this.ganttChartView.Paint += new System.Windows.Forms.PaintEventHandler(this.ganttChartView_Paint);
            // 
            // GanttChartControl
            // 
            this.Controls.Add(this.currentDateTime);
            this.Controls.Add(this.statusControl);
            this.Controls.Add(this.zH);
            this.Controls.Add(this.zV);
            this.Controls.Add(this.ganttChartView);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "GanttChartControl";
            this.Size = new System.Drawing.Size(657, 503);
            ((System.ComponentModel.ISupportInitialize)(this.currentDateTime.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.currentDateTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zH.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zV.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Every forwarding member reads the field, so assigning a new view redirects them all. The
        /// event wiring from the constructor and InitializeComponent stays on the view it was made
        /// with.
        /// </summary>
        public GanttChartView GanttChartView {
            get { return ganttChartView; }
            set { ganttChartView = value; }
        }
    }

    /// <summary>
    /// Forces the zoom slider to paint its own background.
    /// </summary>
    public class GantTrackBarControl : ZoomTrackBarControl {
        /// <summary>
        /// Returning true makes the slider paint its background itself instead of leaving it to the
        /// base class.
        /// </summary>
        protected override bool AllowPaintBackground {
            get {
                return true;
            }
        }
    }



    /// <summary>
    /// Carries the item that changed to ItemChanged handlers; the item is fixed at construction.
    /// </summary>
    public class ItemChangedEventArgs : EventArgs {
        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        BaseItem obj;
        public ItemChangedEventArgs(BaseItem obj) {
            this.obj = obj;
        }

        /// <summary>
        /// A read-only accessor for the item passed to the constructor, which may be null if null
        /// was passed.
        /// </summary>
        public BaseItem Object {
            get {
                return obj;
            }
        }

    }
}
