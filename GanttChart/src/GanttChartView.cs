/*
 * Draws and edits a scrollable Gantt chart: a column of hierarchical header rows on the left, an
 * hour-based timeline on the right, and element bars placed in the row whose key they carry.
 * Refresh marks headers that own elements and sets a flag. The next OnPaint runs BuildChart, which
 * rebuilds the hour slots through GetHours when flagged, lays out bounds for day bands, headers,
 * elements, arrow buttons and groups, and fills visibleUI and selectedUis; PaintChart then draws
 * those lists in layers. GetXPos and GetDateTime convert between times and x positions through the
 * slot table. The mouse handlers reuse the last layout for hit tests, selection, and Shift-drag
 * move and resize with a preview rectangle, committing on mouse up and raising ItemChanged.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DevExpress.XtraEditors.Controls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Skins;
using System.Drawing.Drawing2D;
using System.Resources;

namespace GanttChart
{
    public class GanttChartView : UserControl, IContainerControl
    {
        
        #region fileds

        /// <summary>
        /// Host whose zoom editors zH and zV and whose currentDateTime editor mirror XScale, YScale
        /// and CurrentTime. Each of those setters writes to it, so it must be assigned before any
        /// of them runs.
        /// </summary>
        internal GanttChartControl GanttChartControl = null;
        

        #region events
        private DateTime currentTime = DateTime.MinValue;
        /// <summary>
        /// Raised from OnMouseDown after a click on a hit UI has changed the selection and the
        /// control has been refreshed.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { selChanged += value; }
            remove { selChanged -= value; }
        }

        protected virtual void OnSelChanged()
        {
            if (selChanged != null)
                selChanged(this, new EventArgs());
        }

        
        private event EventHandler selChanged = null;

        /// <summary>
        /// Raised from OnMouseUp once per committed move or resize, carrying the dragged Element or
        /// GroupItem.
        /// </summary>
        public event ItemChangedEventHandler ItemChanged
        {
            add { itemChanged += value; }
            remove { itemChanged -= value; }
        }

        protected virtual void OnItemChanged(ItemChangedEventArgs e)
        {
            if (itemChanged != null)
                itemChanged(this, e);                
        }
        private ItemChangedEventHandler itemChanged = null;
        #endregion

        /// <summary>
        /// Start and End bound the hourly walk in GetHours; both ends are included, one slot per
        /// hour.
        /// </summary>
        private DateTime start;
        private DateTime end;
        /// <summary>
        /// Set on each mouse move to the time under the pointer and drawn as a thin red line;
        /// DateTime.MinValue means no line is drawn.
        /// </summary>
        private DateTime timeLinePoint = DateTime.MinValue;
        #region messages

        internal const int WM_SETREDRAW = 0x000B;
        private const int WM_PAINT = 0x000F;
        private const int WM_ERASEBKGND = 0x0014;
		private const int WM_HSCROLL = 0x0114;
        internal const int WM_VSCROLL = 0x0115;
        internal const int WM_MOUSEWHEEL = 0x020A;
        [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
        static extern IntPtr SendMessageWin32(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.DLL", EntryPoint = "LockWindowUpdate")]
        static extern bool LockWindowUpdateWin32(IntPtr hWnd);
        // user32 exists only on Windows; elsewhere (Mono on Linux) the redraw hints are skipped.
        static IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ? SendMessageWin32(hWnd, Msg, wParam, lParam) : IntPtr.Zero;
        }
        /// <summary>
        /// Passing IntPtr.Zero releases the lock, so callers lock on Handle, change the scroll
        /// position and then unlock. Off Windows this returns false and does nothing.
        /// </summary>
        public static bool LockWindowUpdate(IntPtr hWnd)
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && LockWindowUpdateWin32(hWnd);
        }
        #endregion

        #region Props
        private Bitmap backGroundImage;
        #region Zoom
        /// <summary>
        /// Horizontal zoom: one hour spans (int)(hourWidth * xScale) pixels, so the default of 2
        /// gives 100 pixels per hour.
        /// </summary>
        private double xScale = 2;        
        private bool showEmptyHeaders = true;
        /// <summary>
        /// ActiveButton is the arrow button under the pointer while no mouse button is down.
        /// PressedButton is the arrow pressed in OnMouseDown; OnMouseUp consumes it and clears it.
        /// </summary>
        internal ButtonElement ActiveButton;
        internal ButtonElement PressedButton;
        /// <summary>
        /// Vertical zoom: a row is (int)(headerHeigth * yScale) pixels high, which is 18 at the
        /// default of 1.
        /// </summary>
        private double yScale = 1;
        #endregion
        /// <summary>
        /// When non-empty, only hours whose exact DateTime is a key here get slots. When empty,
        /// every hour from Start to End gets one. The Element values are not read by this class.
        /// </summary>
        private Dictionary<DateTime, Element> _dates = new Dictionary<DateTime, Element>();
        private List<Series> series = new List<Series>();
        private List<Header> headers = new List<Header>();
        private List<GroupItem> groups = new List<GroupItem>();

        /// <summary>
        /// Layout in pixels: day bands run from dayY to dayPos, hour labels are drawn at y hourPos,
        /// rows begin at headerY, and headerX insets the header labels from the left edge.
        /// </summary>
        int dayY = 2;
        int dayPos = 25;
        int hourPos = 30;
        /// <summary>
        /// x where the timeline begins. The HeaderWidth setter keeps it equal to headerWidth.
        /// </summary>
        int bodyStart = 200;
        int hourWidth = 50;
        int headerWidth = 400;
        private int headerHeigth = 18;
        private int headerY = 80;
        int headerX = 20;

        /// <summary>
        /// Cache of unscrolled x positions per exact DateTime, filled by GetXPos and emptied by
        /// GetHours.
        /// </summary>
        Dictionary<DateTime, int> alltimes = new Dictionary<DateTime, int>();
        /// <summary>
        /// One entry per included hour, keyed by the hour truncated through CreateKey. Each entry
        /// holds its consecutive slot index and the exact walked time. Hours skipped because Dates
        /// lacks them leave no gap in the index, so the skipped hours take no horizontal space.
        /// </summary>
        Dictionary<DateTime, DateTimeInfo> times = new Dictionary<DateTime, DateTimeInfo>();
        /// <summary>
        /// headersDict maps keys to the headers laid out in the last BuildChart. headersDictAll
        /// maps keys to all headers and is rebuilt by Refresh.
        /// </summary>
        Dictionary<object, Header> headersDict = new Dictionary<object, Header>();
        Dictionary<object, Header> headersDictAll = new Dictionary<object, Header>();
        #endregion


        DateTime startDate = DateTime.MaxValue;
        DateTime endDate = DateTime.MinValue;
        
        /// <summary>
        /// Both lists are rebuilt by BuildChart on every paint. visibleUI holds the UIs whose
        /// bounds meet the clip rectangle and is the only list HitTest searches. selectedUis holds
        /// the selected header, element and group UIs of laid-out rows, whether or not they are
        /// clipped.
        /// </summary>
        List<BaseUI> selectedUis = new List<BaseUI>();
        List<BaseUI> visibleUI = new List<BaseUI>();
        /// <summary>
        /// Day bands built by GetHours and drawn in the strip above the hour labels.
        /// </summary>
        List<DateItem> dates = new List<DateItem>();

        bool suspendPaint = false;
        string timeFormat = "HH:mm";
        Bitmap drawImage = null;
        Bitmap headerImage = null;
        /// <summary>
        /// Set by Refresh so that the next BuildChart rebuilds the slots; BuildChart clears it
        /// again.
        /// </summary>
        bool refresh = false;
        /// <summary>
        /// Cached scroll-adjusted origin of the body. OnPaint resets it to 0 so that OffsetBody
        /// recomputes it.
        /// </summary>
        int offsetBody = 0;

        Color foreColor = Color.Transparent;


        /// <summary>
        /// Updated on mouse move, when no header rubber band is active, to the row under the
        /// pointer and to the item of the top UI under it.
        /// </summary>
        public Header HeaderOnLine = null;
        public BaseItem ElementAtCursor = null;
        #endregion

        private System.ComponentModel.IContainer components = null;

        
        /// <summary>
        /// While true, wheel events reaching OnMouseWheel directly are dropped.
        /// OnMouseWheelInternal clears the flag for one forwarded event.
        /// </summary>
        bool lockWheel = true;
        /// <summary>
        /// When false, dragging moves items only along the time axis and they keep their row.
        /// </summary>
        private bool enableChangeItemHeader = true;
        public GanttChartView()
        {
            InitializeComponent();
            // The whole chart is drawn in OnPaint with optimized double buffering.
            // AllPaintingInWmPaint folds background erasing into the paint.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
            
        }
        
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;// Turn on WS_EX_COMPOSITED
                return cp;
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime CurrentTime
        {
            get { return currentTime; }
            // Only PaintChart reads this value, as the yellow-green line; BuildChart also passes
            // it to GetStatus. The setter writes to GanttChartControl, which must already be set.
            set
            {
                currentTime = value;
                GanttChartControl.currentDateTime.EditValue = currentTime;
            }
        }

        
        public DateTime TimeLinePoint
        {
            get { return timeLinePoint; }
            set { timeLinePoint = value; }
        }

        /// <summary>
        /// Maps a zoom editor position from 1 to 10 onto XScale times 1000. Position 7 gives 2500,
        /// which zH_EditValueChanging turns into XScale 2.5. Any other position gives 1, which is
        /// an XScale of 0.001.
        /// </summary>
        internal int GetXScale (int val)
        {
            switch (val)
            {
                case 10: return 4000;
                case 9: return 3500;
                case 8: return 3000;
                case 7: return 2500;
                case 6: return 2000;
                case 5: return 1500;
                case 4: return 1000;
                case 3: return 500;
                case 2: return 250;
                case 1: return 100;

                default: return 1;
            }
        }

        /// <summary>
        /// Reverse of GetXScale. A value not in the table, such as 1250 from XScale 1.25, takes
        /// the highest position at or below it (4); one below 100 takes position 1.
        /// </summary>
        internal int GetControlXScale(int val)
        {
            switch (val)
            {
                case 4000: return 10;
                case 3500: return 9;
                case 3000: return 8;
                case 2500: return 7;
                case 2000: return 6;
                case 1500: return 5;
                case 1000: return 4;
                case 500: return 3;
                case 250: return 2;
                case 100: return 1;
            }
            for (int i = 10; i > 1; i--)
                if (GetXScale(i) <= val) return i;
            return 1;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double XScale
        {
            get { return xScale; }
            set
            {
                // Only a real change is pushed to the editor, converted to its position: XScale
                // 1.5 becomes 1500, which is position 5. The setter does not repaint; the zoom
                // handlers call Refresh themselves.
                if (xScale != value)
                {
                    xScale = value;
                    GanttChartControl.zH.EditValue = GetControlXScale ((int) (xScale * 1000));
                }
            }
        }


        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowEmptyHeaders
        {
            get { return showEmptyHeaders; }
            // When false, VisibleHeaders omits headers whose HasElements is false. Refresh sets
            // that flag for each header that owns an element and for all of its ancestors.
            set
            {
                showEmptyHeaders = value;

            }
        }

        
        class ButtonClass
        {
            bool left = false;

            public bool Left
            {
                get { return left; }
                set { left = value; }
            }
            bool rigth = false;

            public bool Rigth
            {
                get { return rigth; }
                set { rigth = value; }
            }
            bool show = true;

            public bool Show
            {
                get { return show; }
                set { show = value; }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double YScale
        {
            get { return yScale; }
            set
            {
                // The editor holds ten times the scale: 1.5 is written as 15, and
                // zV_EditValueChanging divides by 10 on the way back.
                if (yScale != value)
                {
                    yScale = value;
                    GanttChartControl.zV.EditValue = yScale * 10;
                }
            }
        }

        public DateTime Start
        {
            get { return start; }
            set { start = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<DateTime, Element> Dates
        {
            get { return _dates; }
        }

        public DateTime End
        {
            get { return end; }
            set { end = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Series> Series
        {
            // The setter stores the caller's list object itself, and Dispose clears it.
            get { return series; }
            set { series = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Header> Headers
        {
            get { return headers; }
            set { headers = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<GroupItem> Groups
        {
            get { return groups; }
            set { groups = value; }
        }

        public int HeaderWidth
        {
            get { return headerWidth; }
            // Also moves bodyStart, so the timeline starts at the new column edge. OnMouseMove
            // assigns this while the splitter is dragged. Bars follow on the next paint, when
            // OnPaint resets offsetBody.
            set { headerWidth = value;
                bodyStart = value;
            }
        }

        /// <summary>
        /// Builds a new list on each access, in Headers order. Row i of the chart is entry i of
        /// this list, and both BuildChart and GetYPos rely on that.
        /// </summary>
        internal List<Header> VisibleHeaders
        {
            get
            {                
                List<Header> res = new List<Header>();
                foreach (Header h in Headers)                
                    if (h.Visible && (h.HasElements || ShowEmptyHeaders))
                        res.Add(h);                
                return res;
            }
        }

        /// <summary>
        /// Every leaf header gets the status Green with no blink.
        /// </summary>
        GetStatusEventArgs GetStatus(Header h, DateTime time)
        {
            return new GetStatusEventArgs() { Blink = false, Status = HeaderStatus.Green, Header = h,Time = time };
        }

        /// <summary>
        /// Lays out every UI for one paint. Headers come first, because BuildElement places
        /// elements through headersDict and settles the arrow buttons' three-state Visible flag,
        /// which the button pass then reads. Groups come last, because they copy the bounds of
        /// their first element.
        /// </summary>
        public void BuildChart(PaintEventArgs e)
        {
            Rectangle rec = e.ClipRectangle;
            Rectangle clientRec = this.ClientRectangle;
            
            // Layout is skipped while drawImage holds a bitmap; ResetCache sets it back to null.
            if (drawImage != null) return;
            

            int top = this.ClientRectangle.Y - this.DisplayRectangle.Y;
            int bottom = this.ClientRectangle.Bottom - this.DisplayRectangle.Y;
            // Slots are rebuilt only after Refresh; plain repaints reuse times and the alltimes
            // cache.
            if (refresh) GetHours();
            List<Header> visibleHeaders = this.VisibleHeaders;
            // Scroll extent. With 24 slots and XScale 2, the width is 400 + 48 * 50 = 2800 pixels.
            // With 10 rows at YScale 1, the height below is 80 + 10 * 18 = 260.
            int bodyWidth = this.headerWidth + ((int)(times.Count * XScale)) * this.hourWidth;


            int bodyHeight = this.headerY + visibleHeaders.Count * (int)(headerHeigth * YScale);
            AutoScrollMinSize = new Size(bodyWidth, bodyHeight);
            // The per-paint lists are emptied here and refilled below, so the selection lists
            // reflect only what this pass finds.
            headersDict.Clear();
            visibleUI.Clear();
            selectedUis.Clear();
            startDate = GetDateTime(this.Bounds.Left);
            endDate = GetDateTime(this.Bounds.Right);
            
            
            // Each day band runs from the x of its first slot to the x where its last slot starts,
            // in the strip between dayY and dayPos. Its UI is created once and then reused.
            foreach (DateItem item in this.dates)
            {
                if (item.UI == null) item.UI = new DateItemUI() { Body = this, Item = item };
                DateTime start = item.Start;
                int begin = GetXPos(start, true);
                start = item.End;
                int end = GetXPos(start, true);
                Rectangle R = Rectangle.FromLTRB(begin, dayY, end, dayPos);
                item.UI.Bounds = R;
                // Only UIs that meet the clip rectangle enter visibleUI, so what PaintChart draws
                // and HitTest finds depends on the clip rectangle of the latest paint.
                if (rec.IntersectsWith(R) || rec.Contains(R))
                    visibleUI.Add(item.UI);
            }


            

            if (visibleHeaders != null)
                for (int i = 0; i < visibleHeaders.Count; i++)
                {
                    Header item = visibleHeaders[i];

                    // null means undecided. BuildElement sets the flag to false when any element
                    // of the row is drawn, and to true when an element lies wholly off that side.
                    // The button pass shows only the buttons set to true.
                    item.leftButton.Visible = null;
                    item.rightButton.Visible = null;
                    // Dictionary.Add throws on a repeated key, so visible headers need distinct
                    // keys.
                    headersDict.Add(item.Key, item);                    
                    if (item.UI == null) item.UI = new HeaderUI() { Body = this, Item = item };                 

                    // Rows stack from headerY at the scaled row height. DisplayRectangle.Y is zero
                    // or negative once the view is scrolled down, so adding it moves the rows with
                    // the vertical scroll. Unscrolled, row 3 at YScale 1 has its top at 80 + 3 *
                    // 18 = 134.
                    item.UI.Bounds = new Rectangle(headerX, headerY + i * (int)(headerHeigth * YScale) + this.DisplayRectangle.Y, 
                        headerWidth - headerX, (int)(headerHeigth * YScale));
                    Rectangle h = item.UI.Bounds;                    
                    if (rec.IntersectsWith(h) || rec.Contains(h))
                    {
                        visibleUI.Add(item.UI);
                        // Status icons are refreshed only for leaf headers that meet the clip
                        // rectangle.
                        if (item.Childs.Count == 0)
                        {
                            GetStatusEventArgs st = GetStatus(item, CurrentTime);
                            HeaderUI r = item.UI as HeaderUI;
                            r.Blink = st.Blink;
                            r.Status = st.Status;
                            r.BlinkStatusImage = r.GetStatusBlinkImage(r.Status);
                            r.StatusImage = r.GetStatusImage(r.Status);                            
                        }
                    }
                    if (item.UI.Selected)
                    {
                        selectedUis.Add(item.UI);
                    }
                }
            

            // Only one level of nesting is laid out: the elements of each series and their direct
            // child elements, matching GetAllElements.
            foreach (Series s in this.Series)
            {
                foreach (Element e1 in s.Elements)
                {                    
                    BuildElement(e1,e);
                    foreach (Element e2 in e1.Elements)
                    {
                        BuildElement(e2,e);
                    }
                }
            }

            // Left arrows sit at bodyStart and right arrows at the client's right edge. Each arrow
            // is a square as tall as its row.
            for (int i = 0; i < this.VisibleHeaders.Count; i++)
            {
                Header item = this.VisibleHeaders[i];
                if (item.leftButton.Visible == true)
                {
                    ButtonElement b = item.leftButton;
                    if (b.UI == null) b.UI = new ButtonElementUI() { Body = this, Item = b };
                    Header header = item;
                    b.UI.Bounds = new Rectangle(this.bodyStart, header.UI.Bounds.Y, header.UI.Bounds.Height, header.UI.Bounds.Height);
                    Rectangle R = b.UI.Bounds;
                    if (rec.IntersectsWith(R) || rec.Contains(R))
                        visibleUI.Add(b.UI);
                }
                if (item.rightButton.Visible == true)
                {
                    ButtonElement b = item.rightButton;
                    // The right button's Left flag is forced to false; OnMouseUp reads this flag
                    // to choose the search direction.
                    b.Left = false;
                    if (b.UI == null) b.UI = new ButtonElementUI() { Body = this, Item = b };
                    Header header = item;
                    b.UI.Bounds = new Rectangle(clientRec.Right - header.UI.Bounds.Height, header.UI.Bounds.Y, header.UI.Bounds.Height, header.UI.Bounds.Height);
                    Rectangle R = b.UI.Bounds;
                    if (rec.IntersectsWith(R) || rec.Contains(R))
                        visibleUI.Add(b.UI);
                }
            }

            // A group copies the bounds of its first element's UI, so every group needs at least
            // one element. If that element's row is not laid out, the group keeps whatever bounds
            // that UI last held.
            for (int i = 0; i < this.Groups.Count; i++)
            {
                GroupItem item = this.Groups[i];
                if (item.UI == null)
                    item.UI = new GroupItemUI() {Body = this,Item = item };
                if ( item.Elements [0].UI != null )
                    item.UI.Bounds = item.Elements[0].UI.Bounds;
                Rectangle R = item.UI.Bounds;
                if (rec.IntersectsWith(R) || rec.Contains(R))
                    visibleUI.Add(item.UI);

                if (item.UI.Selected)
                {
                    selectedUis.Add(item.UI);
                }
            }
            // Cleared only after a full build, so the slots are rebuilt once per Refresh.
            refresh = false;
        }

        /// <summary>
        /// Clamps the clip's left edge to bodyStart, so bars hidden under the header column count
        /// as off-screen. The element is then placed in its header's row, between the x positions
        /// of its Start and End.
        /// </summary>
        private void BuildElement(Element elem,PaintEventArgs e)
        {
            Rectangle rec = e.ClipRectangle;

            rec = Rectangle.FromLTRB(bodyStart, rec.Top, rec.Right, rec.Bottom);
            DateTime start = elem.Start;
            int begin = GetXPos(start, true);
            start = elem.End;
            int end = GetXPos(start, true);

            // An element whose key has no laid-out header still gets a UI in the else branch. That
            // UI keeps its old bounds, and the element is neither drawn nor hit-testable in this
            // pass.
            if (headersDict.ContainsKey(elem.Key))
            {
                Header h = headersDict[elem.Key];
                Rectangle R = Rectangle.FromLTRB(begin, h.UI.Bounds.Top,
                    end, h.UI.Bounds.Bottom);
                if (elem.UI == null) elem.UI = new ElementUI() { Body = this, Item = elem };
                elem.UI.Bounds = R;
                // Grouped elements never enter visibleUI; their GroupItemUI is drawn and
                // hit-tested instead. A drawn element hides both arrows of its row.
                if (elem.InGroup == false && (rec.IntersectsWith(R) || rec.Contains(R)))
                {
                    h.leftButton.Visible = false;
                    h.rightButton.Visible = false;
                    
                    visibleUI.Add(elem.UI);
                }
                else
                { 
                    // Arrows are switched on only from the undecided state, so a single drawn
                    // element keeps them off whatever the order. For example, an off-screen
                    // element first sets the left arrow to true, a drawn element then sets it to
                    // false, and a later off-screen element leaves it false.
                    if (R.Right < rec.Left && h.leftButton.Visible == null) h.leftButton.Visible = true; 
                    if (R.Left > rec.Right && h.rightButton.Visible == null) h.rightButton.Visible = true; 
                }

                // Selection is collected for elements of laid-out rows even when they lie outside
                // the clip rectangle.
                if (elem.UI.Selected)
                {
                    selectedUis.Add(elem.UI);
                }
                
            }
            else
            {
                if (elem.UI == null) elem.UI = new ElementUI() { Body = this, Item = elem }; 
            }
             
        }

        
        /// <summary>
        /// Walks hourly from Start to End inclusive. Each included hour gets the next slot index,
        /// and runs of included hours on one calendar day form DateItems. Example with Dates empty,
        /// Start 22:00 and End 02:00 the next day: slots 0 to 4 go to 22, 23, 00, 01 and 02. The
        /// 00:00 hour closes the band 22 to 23 and sets d to null, so the next band opens at 01 and
        /// is added after the loop as 01 to 02.
        /// </summary>
        void GetHours()
        {
            times.Clear();
            alltimes.Clear();
            this.dates.Clear();
            DateTime start = this.Start;            
            int j = 0;
            DateItem d = null;
            while (start <= this.End)
            {
                // An hour is skipped when Dates is non-empty and lacks that exact DateTime, so the
                // keys of Dates need the same minutes and seconds as Start. A skipped hour also
                // ends the current band.
                if (this.Dates.Count == 0 || this.Dates.ContainsKey(start))
                {
                    if (d == null)
                    {
                        d = new DateItem() { Date = start.Date, Start = start };
                    }
                    
                    times.Add(CreateKey(start), new DateTimeInfo() { Index = j, Time = start});
                    if (start.Date == d.Date)
                    {
                        d.End = start;
                    }
                    else 
                    { 
                        if (d.End != DateTime.MinValue) this.dates.Add(d);
                        d = null; 
                    }
                    j = j + 1;
                }
                else
                {
                    if (d != null && d.End != DateTime.MinValue) this.dates.Add (d);
                    d = null;
                }
                // Adding whole hours keeps the minutes of Start, so every slot time shares them,
                // and GetXPos measures minutes from that point.
                start += new TimeSpan(1, 0, 0);
            }
            if (d != null && d.End != DateTime.MinValue) this.dates.Add(d);
            
        }

        private static void EnableRepaint(IntPtr handle, bool enable)
        {
            SendMessage(handle, WM_SETREDRAW, new IntPtr(enable ? 1 : 0), IntPtr.Zero);
        }

        /// <summary>
        /// Drops minutes, seconds and smaller parts to form the hour key used by times; 10:45:30
        /// becomes 10:00:00.
        /// </summary>
        public DateTime CreateKey(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!suspendPaint)
            {
                // Reset before layout, so the body origin is read again from the current scroll
                // position and bodyStart.
                offsetBody = 0;
                this.BuildChart(e);
                this.PaintChart(e);
            }            
            base.OnPaint(e);
        }

        /// <summary>
        /// Drops the cached bitmaps before the full refresh, so BuildChart is no longer skipped.
        /// </summary>
        public void RefreshAll()
        {
            ResetCache();
            Refresh();            
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
        }

        /// <summary>
        /// Rebuilds the key-to-header map over all headers; a later header wins on a repeated key.
        /// It then marks owners of elements with HasElements, flags the slots for rebuilding, and
        /// lets the base class invalidate and repaint at once.
        /// </summary>
        public override void Refresh()
        {
            
            headersDictAll.Clear();
            foreach (Header h2 in Headers)
            {
                headersDictAll[h2.Key] = h2;
            }
            var events = GetAllElements();
            foreach (Element s in events)
            {
                Header h = GetHeader(s.Key);
                if (h != null)
                {
                    h.HasElements = true;
                    // Walks up the ParentHeader chain, so a parent stays visible under
                    // ShowEmptyHeaders false when any descendant has elements.
                    for (Header ph = h.ParentHeader; ph != null; ph = ph.ParentHeader)
                        ph.HasElements = true;
                }
            }
            refresh = true;
            base.Refresh();

        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        public void ResetCache()
        {
            backGroundImage = null;
            headerImage = null;
            drawImage = null;
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            
                        
            // The window is frozen while the base class moves the scroll position; Refresh then
            // repaints with the new DisplayRectangle.
            LockWindowUpdate(this.Handle);
            base.OnScroll(se);
            LockWindowUpdate(IntPtr.Zero);

            Refresh();
            Control c = this;
            if (c != null)
            {
                // While the thumb is dragged, redraw is switched on only for the synchronous
                // repaint and then switched off again. This holds back other repaints until a
                // later scroll event of another type re-enables redraw and invalidates. Off
                // Windows these messages are skipped.
                if (se.Type == ScrollEventType.ThumbTrack)
                {
                    SendMessage(c.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                    c.Refresh();
                    SendMessage(c.Handle, WM_SETREDRAW, new IntPtr(0), IntPtr.Zero);
                }
                else
                {
                    SendMessage(c.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                    c.Invalidate();
                }
            }            
            
            
        }




        /// <summary>
        /// Walks the slots in the order times enumerates them until the first slot whose x lies
        /// right of xPos. It then interpolates minutes between the previous slot, or Start before
        /// the first slot, and that slot. At 100 pixels per hour, with slots at 300 and 400, xPos
        /// 375 gives the earlier slot plus (int)(60 * 0.75) = 45 minutes.
        /// </summary>
        DateTime GetDateTime (int xPos)
        {
            DateTime res = new DateTime();
            DateTime k = this.Start;
            DateTime prev = k;

            foreach (KeyValuePair<DateTime, DateTimeInfo> ti in times)
            {
                k = ti.Key;
                int xPos2 = GetXPos(k, true);                
                if (xPos2 > xPos)
                {
                    res = prev;
                    int xPos1 = GetXPos(res, true);
                    int dx = xPos - xPos1;
                    double ddx = (double)dx / (double)(xPos2 - xPos1);
                    // When the two slots share one x and xPos differs from it, the division gives
                    // infinity and the earlier time is returned without minutes. This happens at
                    // the 0.001 zoom, where the hour width truncates to 0.
                    if (!double.IsInfinity(ddx))
                    {
                        int min = (int)(60 * ddx);
                        res = res.AddMinutes(min);
                    }
                    break;
                }
                else prev = k;                
            }    
            return res;
        }


        /// <summary>
        /// Returns the row top from the header's position in VisibleHeaders. A hidden header gives
        /// 0. A Visible header that VisibleHeaders leaves out has index -1, which gives a top one
        /// row above headerY. offset adds the vertical scroll.
        /// </summary>
        int GetYPos (Header h,bool offset)
        {
            if (!h.Visible) return 0;
            int i = this.VisibleHeaders.IndexOf (h);
            int res = this.headerY + i * (int)(headerHeigth * YScale);
            if (offset)
                res += this.DisplayRectangle.Y;
            return res;
        }

        /// <summary>
        /// Looks the exact time up in the cache. Otherwise it computes slot index times the scaled
        /// hour width, plus the fraction of an hour between the time's minutes and the slot's
        /// minutes. At 100 pixels per hour, 10:30 in slot 3 whose time is 10:00 gives 300 + 50 =
        /// 350, before the scroll offset.
        /// </summary>
        int GetXPos(DateTime time, bool scrollOffset)
        {
            int res = 0;
            
            if (alltimes.ContainsKey(time))
            {
                res = alltimes[time];
            }
            else
            {
                DateTime k = CreateKey (time);
                // A time whose hour has no slot maps to 0 and returns before the scroll offset is
                // added, so it lands at the left edge of the control.
                if (!times.ContainsKey(k)) return 0;
                DateTimeInfo ti = times[k];
                res = ti.Index * (int)(hourWidth * XScale);
                // The minute difference can be negative. With Start at 08:15, the time 09:05 lies
                // in the slot whose time is 09:15, so it is placed 10 minutes left of that slot's
                // x.
                double dmin = (double)(time.Minute - ti.Time.Minute);
                res += (int)((int)(hourWidth * XScale) * (dmin / 60d));

                alltimes[time] = res;
            }
            
            // The cache holds unscrolled values, so scrolling needs no cache reset; only the
            // offset is added on each call.
            if (scrollOffset)
                res += OffsetBody;
            return res;
        }

        /// <summary>
        /// DisplayRectangle.X is zero or negative once the view is scrolled right, so the origin
        /// moves left with the scroll. Scrolled by 300 with bodyStart 400, slot 0 sits at x 100.
        /// </summary>
        public int OffsetBody 
        {
            get 
            {
                if (offsetBody == 0)
                    offsetBody = this.DisplayRectangle.X + bodyStart;
                return offsetBody;
            }
        }

        /// <summary>
        /// Fills r with the Control colour of the default DevExpress skin. PaintChart uses it for
        /// the background and to mask the header column and the top strip.
        /// </summary>
        private void Draw(PaintEventArgs e, Rectangle r)
        {
            Skin skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            SkinElement gridsch = skin[CommonSkins.SkinSelection];

            var GridColor = skin.Colors["Control"];

            e.Graphics.FillRectangle(new SolidBrush(GridColor), r);            
        }

        /// <summary>
        /// Captures ForeColor on the first read and keeps it. A later ForeColor change is picked up
        /// only if the captured value was Transparent.
        /// </summary>
        public Color ForeColorBody
        {
            get
            {
                if (foreColor == Color.Transparent)
                {
                    foreColor = this.ForeColor;
                }   
                return foreColor;
            }
        }

        

        /// <summary>
        /// Draws in a fixed layer order, each layer covering the earlier ones. The order is:
        /// background, bands for selected rows, the hour grid, row separators, elements by
        /// TopElement level with selected and main-selected ones above Normal, the pointer and
        /// current-time lines, masks over the header column and top strip, then hour labels, day
        /// bands and header rows on those masks, and finally the drag tooltip.
        /// </summary>
        private void PaintChart(PaintEventArgs e)
        {
            // Without slots nothing can be placed, so not even the background is drawn.
            if (times.Count == 0) return;
            Draw(e, this.ClientRectangle);

            Graphics gr = e.Graphics;

            foreach (BaseUI s in this.selectedUis)
            {
                bool ok = true;
                if (s is ElementUI) ok = (s as ElementUI).MainSelected;
                if (ok)
                {
                    // The band runs across the selected row from bodyStart to the clip's right
                    // edge. An element UI adds a band only when it is main-selected, so the other
                    // series members highlighted by a click add none.
                    gr.FillRectangle(Brushes.LightBlue, Rectangle.FromLTRB(bodyStart, s.Bounds.Top, (int)gr.ClipBounds.Right, s.Bounds.Bottom));
                }
            }

            // Maps x positions to slot times for the hour labels, which are drawn only after the
            // top strip is masked.
            Dictionary<int, DateTime> k = new Dictionary<int, DateTime>();
            int i = 0;
            int j = 0;
            foreach (KeyValuePair<DateTime, DateTimeInfo> ti in this.times)
            {
                DateTime t = ti.Value.Time;
                int x = GetXPos(t, true);
                // Only slots within the control's width are drawn. j counts only these slots, so
                // label thinning is reckoned from the first visible slot.
                if (x < 0 || x > this.Size.Width) continue;                
                i++;
                bool h = true;
                bool v = true;
                bool dash = true;
                // Zoom decides what each slot shows. Above 0.5, every slot gets a label, a solid
                // line and a half-hour dash. At 0.5 or less, labels go to every other slot. At
                // 0.25 or less, labels go to every fourth slot and dashes stop. At 0.1 or less,
                // there are no labels and a solid line only on every fourth slot.
                if (this.XScale <= 0.5 && j % 2 == 1) h = false;
                if (this.XScale <= 0.25)
                {
                    v = true;
                    dash = false;
                    h = j % 4 == 0;
                }
                if (this.XScale <= 0.1)
                {
                    v = j % 4 == 0;
                    dash = false;
                    h = false;
                }
                if (h)
                {
                    k[x] = t;
                }
                if (v)
                {                    
                    Pen p = new Pen(Color.Black);
                    Point p1 = new Point(x, headerY);
                    Point p2 = new Point(x, this.DisplayRectangle.Bottom);
                    gr.DrawLine(p, p1, p2);
                }
                if (dash)
                {
                    Pen p = new Pen(Color.Black);
                    p.DashStyle = DashStyle.Dash;
                    // The dash sits half a slot to the right and marks the half hour: at 100
                    // pixels per hour, 50 pixels after the solid line.
                    Point p1 = new Point(x + (int)(this.hourWidth * this.XScale) / 2, headerY);
                    Point p2 = new Point(x + (int)(this.hourWidth * this.XScale) / 2, this.DisplayRectangle.Bottom);
                    gr.DrawLine(p, p1, p2);
                }
                j++;
            }

            foreach (Header h in this.VisibleHeaders)
            {
                if (h.UI != null)
                {

                    Pen p = new Pen(Color.Black);
                    p.DashStyle = DashStyle.Dot;
                    
                    // Dotted separators run along each row's bottom, from the header column edge
                    // to the control's right edge.
                    Point p1 = new Point(headerWidth, h.UI.Bounds.Bottom);
                    Point p2 = new Point(this.Bounds.Right, h.UI.Bounds.Bottom);
                    gr.DrawLine(p, p1, p2);
                }
            }
            
            List<BaseUI> end = new List<BaseUI>();
            foreach (BaseUI ui in this.visibleUI)
            {
                // First pass: elements at level None, which all later passes draw over. This pass
                // draws them whether or not they are selected.
                if (ui.Item is Element)
                {
                    if ((ui.Item as Element).TopElement == TopElementStyle.None)
                        ui.Draw(gr);
                }
            }

            // Second pass: day bands are set aside for later. Other unselected UIs are drawn,
            // elements only at level Normal, together with headers, arrow buttons and groups.
            foreach (BaseUI ui in this.visibleUI)
            {
                if (ui is DateItemUI) end.Add(ui);                 
                else {
                    if (!ui.Selected)
                    {
                        if (ui.Item is Element)
                        {
                            if ((ui.Item as Element).TopElement == TopElementStyle.Normal) ui.Draw(gr);
                        }
                        else ui.Draw(gr); 
                    }
                }
            }

            // Selected UIs, then main-selected elements, go over unselected ones. selectedUis can
            // hold UIs outside the clip rectangle; Graphics clips their drawing.
            foreach (BaseUI t in this.selectedUis)
            {
                t.Draw(gr);
            }
            foreach (Element e1 in this.MainSelected)
            {
                e1.UI.Draw(gr);
            }

            // TopSeries elements are drawn above the selection, and the final pass raises TopAll
            // and higher above them.
            foreach (BaseUI ui in this.visibleUI)
            {
                if (ui.Item is Element)
                {
                    if ((ui.Item as Element).TopElement == TopElementStyle.TopSeries) ui.Draw(gr);
                }
            }
            foreach (BaseUI ui in this.visibleUI)
            {
                if (ui.Item is Element)
                {
                    // The levels above TopAll (NextElement, TopWidth3) are drawn in this last pass too.
                    if ((ui.Item as Element).TopElement >= TopElementStyle.TopAll) ui.Draw(gr);
                }
            }

            // TimeLinePoint follows the pointer, as set in OnMouseMove.
            if (this.TimeLinePoint != DateTime.MinValue)
            {
                int x = this.GetXPos(this.TimeLinePoint, true);
                gr.DrawLine(new Pen(Color.Red, 1), x, dayPos, x, this.Height);
            }

            // A CurrentTime outside the slots, including its initial MinValue, gives x 0, and the
            // header mask drawn next covers that line.
            int time = this.GetXPos(this.CurrentTime, true);
            gr.DrawLine(new Pen(Color.YellowGreen, 2), time, dayPos, time, this.Height);

            SolidBrush br = new SolidBrush(this.BackColor);
            

            // Masks the header column and the strip above the rows, hiding grid lines and bars
            // scrolled under them before labels and headers are drawn.
            Draw(e, new Rectangle (0,0,headerWidth +1,this.DisplayRectangle.Bottom));
            Draw (e, new Rectangle (0,0,this.DisplayRectangle.Right, headerY));
            int z = -1;
            foreach (KeyValuePair<int, DateTime> item in k)
            {
                z++;
                DateTime l = item.Value;
                int x = item.Key;
                // Each label is centred on its slot line at y hourPos, using timeFormat.
                if (x < 0 || x > this.Size.Width) continue;
                
                string s = l.ToString(this.timeFormat);                
                Size textSize = gr.MeasureString(s, this.Font).ToSize();
                PointF p = new PointF(x - textSize.Width /2 , this.hourPos );

                gr.DrawString(s, this.Font, Brushes.Black, p);                
            }

            // Day bands go onto the masked top strip, above everything drawn before them there.
            foreach (BaseUI ui in end)
            {
                ui.Draw(gr);                
            }


            // Header rows are drawn again here because the column mask just covered their earlier
            // drawing.
            foreach (Header h in this.VisibleHeaders)
            {
                if (h.UI != null)
                {
                    
                    h.UI.Draw(gr);
                }
            }

            br = new SolidBrush(this.BackColor);
            // Masks the corner above the header column, so that scrolled rows do not show through
            // there.
            Draw(e, new Rectangle(0, 0, headerWidth + 1, headerY));
            // During a move or resize, a light yellow box 220 by 16 pixels, right of and above
            // currentItem, shows the start and end of its Bounds through GetDateTime. It uses the
            // laid-out bounds, not the preview.
            if (currentItem != null)
            {
                br = new SolidBrush(Color.LightYellow);
                Rectangle r = new Rectangle (currentItem.Bounds.Right, currentItem.Bounds.Top - 16, 220, 16);
                gr.FillRectangle(br, r);
                DateTime s = GetDateTime(currentItem.Bounds.Left);
                DateTime s2 = GetDateTime(currentItem.Bounds.Right);
                string ss = string.Format("{0} - {1}", s.ToString("dd.MM.yyyy HH:mm"), s2.ToString("dd.MM.yyyy HH:mm"));
                gr.DrawString(ss, this.Font, Brushes.Black, r);
            }
        }

        /// <summary>
        /// Searches only visibleUI, as left by the latest paint.
        /// </summary>
        public List<BaseUI> HitTest (Rectangle rect)
        {
            List<BaseUI> res = new List<BaseUI>();
            foreach (BaseUI ui in this.visibleUI)
            {
                if (ui.Bounds.IntersectsWith(rect)) res.Add(ui);
            }
            return res;
        }

        /// <summary>
        /// A hit that is not an ElementUI (a day band, header, arrow button or group) wins at once,
        /// even over an element found earlier. Among elements, the highest TopElement wins, and on
        /// an equal level the earlier one is kept. visibleUI is filled in the order day bands,
        /// headers, elements, buttons, groups.
        /// </summary>
        public BaseUI HitTest(Point location)
        {
            BaseUI result = null;
            foreach (BaseUI ui in this.visibleUI)
            {
                if (ui.Bounds.Contains(location))
                {
                    ElementUI e = ui as ElementUI;
                    if (e == null)
                    {
                        result = ui;
                        break;
                    }
                    else
                    {
                        ElementUI res = result as ElementUI;
                        if (res == null || (res.Item as Element).TopElement < (e.Item as Element).TopElement)
                        {
                            result = ui;
                        }
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Uses the map built by Refresh, so headers added since the last Refresh are not found.
        /// </summary>
        public Header GetHeader(object key) {
            if (headersDictAll.ContainsKey(key)) return headersDictAll[key]; else return null;
        }

        /// <summary>
        /// Matches row bounds from the last layout with strict comparisons, so a y exactly on a row
        /// edge matches no header. OnMouseUp adds 2 pixels to a preview top so that it falls inside
        /// the row.
        /// </summary>
        public Header GetHeader(int y)
        {
            foreach (Header h in Headers)
            {
                if (h.UI != null && h.UI.Bounds.Top < y && h.UI.Bounds.Bottom > y) return h;                
            }
            return null;
        }

        /// <summary>
        /// Uses the same test as GetHeader(int); OnMouseMove uses it to set HeaderOnLine.
        /// </summary>
        public Header GetHeaderLineOnPoint(int point)
        {
            foreach (Header h in Headers)
            {
                if (h.UI != null && h.UI.Bounds.Top < point && h.UI.Bounds.Bottom > point)
                {
                    return h;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets a wheel event forwarded from outside through the lockWheel gate, then closes the
        /// gate again.
        /// </summary>
        internal void OnMouseWheelInternal(MouseEventArgs e)
        {
            lockWheel = false;
            OnMouseWheel(e);
            lockWheel = true;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (lockWheel) return;
            base.OnMouseWheel(e);
        }
        

        /// <summary>
        /// Unsnapped drag rectangle. Deltas accumulate here, so row snapping, which is applied only
        /// to the preview, does not swallow small vertical moves.
        /// </summary>
        Rectangle lastBounds = Rectangle.Empty;
        Point prevLocation = Point.Empty;
        /// <summary>
        /// Set on every mouse down and cleared on mouse up. While it has a value, a left drag
        /// selects header rows by rectangle.
        /// </summary>
        Point? mouseDownPoint = null;
        /// <summary>
        /// Header UIs already selected when a Ctrl-press on a header began; a Ctrl rubber band
        /// leaves them selected.
        /// </summary>
        List<BaseUI> previousSel = new List<BaseUI>();

        /// <summary>
        /// UI being moved or resized. It is set when a drag starts, read by OnMouseUp to commit,
        /// and cleared by EndChanges.
        /// </summary>
        BaseUI currentItem = null;

        bool moveMode = false;
        ResizeMode resizeMode = ResizeMode.None;
        /// <summary>
        /// Remembers the edge last hovered, so a Shift-drag that starts one event after the pointer
        /// left the 4-pixel edge zone still resizes that edge.
        /// </summary>
        ResizeMode prevresizeMode = ResizeMode.None;

        bool resizeHeadersWidth = false;

        /// <summary>
        /// Handles, in order: the header-column splitter, a header rubber band, hover state, the
        /// start of a Shift+left drag, and the preview update for a running move or resize. It then
        /// invalidates and records prevLocation for the next delta.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            

            Cursor cur = Cursors.Default;
            bool cont = true;
            // Within 2 pixels of the column edge, or while a splitter drag is running, the cursor
            // shows resizing. A left-button splitter drag moves HeaderWidth to the pointer and
            // skips all item handling.
            if (e.Location.X >= this.HeaderWidth - 2 && e.Location.X <= this.HeaderWidth + 2 || this.resizeHeadersWidth)            
            {
                cur = Cursors.SizeWE;
                if (e.Button == MouseButtons.Left && this.resizeHeadersWidth)
                {
                    this.HeaderWidth = e.Location.X;
                    cont = false;
                }
            }
            
            if (cont)
            {
                bool x = true;
                // A left drag forms a normalised rectangle from the press point, and header rows
                // it touches become selected. With exactly Ctrl held, headers in previousSel stay
                // selected; otherwise every selection is cleared first. Any header hit turns off
                // the item handling below.
                if (e.Button == MouseButtons.Left && mouseDownPoint.HasValue)
                {
                    Point downPoint = mouseDownPoint.Value;
                    Point location = e.Location;
                    Rectangle selRect = new Rectangle(Math.Min(downPoint.X, location.X), Math.Min(downPoint.Y, location.Y),
                        Math.Abs(downPoint.X - location.X), Math.Abs(downPoint.Y - location.Y));
                    List<BaseUI> hits = HitTest(selRect);
                    var headerHits = hits.Where(q => q is HeaderUI);
                    if (headerHits.Count() > 0)
                    {
                        if (ModifierKeys == System.Windows.Forms.Keys.Control || ModifierKeys == System.Windows.Forms.Keys.ControlKey)
                            ClearSelection(previousSel);
                        else
                            ClearSelection();
                    }
                    foreach (BaseUI hit in headerHits)
                    {
                        hit.Selected = true;
                        x = false;
                    }
                }

                if (x)
                {
                    // Hover state: the time, item and row under the pointer.
                    TimeLinePoint = GetDateTime(e.X);
                    ElementAtCursor = HitTest(e.Location) == null ? null : HitTest(e.Location).Item;
                    HeaderOnLine = GetHeaderLineOnPoint(e.Y);

                    // A drag can begin only when none is running. Without a hit, the first
                    // main-selected element is the target, so its edges can still be grabbed from
                    // up to 2 pixels outside its bar.
                    if (resizeMode == ResizeMode.None && moveMode == false)
                    {
                        BaseUI cur2 = HitTest(e.Location);
                        if (cur2 == null && MainSelected.Count > 0) cur2 = MainSelected[0].UI;
                        // The hovered arrow is tracked only while no mouse button is down, so a
                        // press does not change it.
                        if (e.Button == MouseButtons.None)
                        {
                            if (cur2 is ButtonElementUI)
                            {
                                ActiveButton = cur2.Item as ButtonElement;
                            }
                            else
                            {
                                ActiveButton = null;   
                            }
                        }
                        if (cur2 is ElementUI || cur2 is GroupItemUI)
                        {
                            if (cur2.Bounds.Contains(e.Location) || cur == Cursors.SizeAll)
                            {
                                // Shift with the left button inside the bar starts a move.
                                if (e.Button == MouseButtons.Left && ModifierKeys == System.Windows.Forms.Keys.Shift)
                                {
                                    cur = Cursors.SizeAll;
                                    moveMode = true;
                                    currentItem = cur2;                                                                       
                                }
                            }
                            
                            // Carries the last hovered edge into this event only while Shift and
                            // the left button are held.
                            ResizeMode r = e.Button == MouseButtons.Left && ModifierKeys == System.Windows.Forms.Keys.Shift ? prevresizeMode : ResizeMode.None;
                            prevresizeMode = ResizeMode.None;

                            // Each edge zone is 4 pixels wide, centred on the side. The right edge
                            // is tested last, so on a bar 4 pixels wide or less the right edge
                            // wins.
                            Rectangle r2 = Rectangle.FromLTRB(cur2.Bounds.Left - 2, cur2.Bounds.Top, cur2.Bounds.Left + 2, cur2.Bounds.Bottom);
                            if (r2.Contains(e.Location) || r == ResizeMode.Left)
                            {
                                cur = Cursors.SizeWE;
                                prevresizeMode = ResizeMode.Left;
                                if (e.Button == MouseButtons.Left && ModifierKeys == System.Windows.Forms.Keys.Shift)
                                {
                                    moveMode = false;
                                    resizeMode = ResizeMode.Left;
                                    currentItem = cur2;
                                }
                            }


                            r2 = Rectangle.FromLTRB(cur2.Bounds.Right - 2, cur2.Bounds.Top, cur2.Bounds.Right + 2, cur2.Bounds.Bottom);
                            if (r2.Contains(e.Location) || r == ResizeMode.Right)
                            {
                                cur = Cursors.SizeWE;
                                prevresizeMode = ResizeMode.Right;
                                if (e.Button == MouseButtons.Left && ModifierKeys == System.Windows.Forms.Keys.Shift)
                                {
                                    moveMode = false;
                                    resizeMode = ResizeMode.Right;
                                    currentItem = cur2;
                                }
                            }
                        }
                        // While no drag is running, the preview and lastBounds track the item's
                        // laid-out bounds, so a drag starts from where the item is drawn.
                        if (currentItem != null)
                        {
                            currentItem.PreviewBounds = currentItem.Bounds;
                            lastBounds = currentItem.Bounds;
                        }

                    }

                    // Each move shifts the chosen edge by the pointer's x change since the
                    // previous event. For the left edge, X and Width change in opposite
                    // directions: a move of +5 gives X + 5 and Width - 5, and the right edge stays
                    // put.
                    if (resizeMode != ResizeMode.None)
                    {
                        cur = Cursors.SizeWE;
                        Rectangle r2 = currentItem.PreviewBounds;
                        if (resizeMode == ResizeMode.Left)
                        {
                            r2.X += e.Location.X - prevLocation.X;
                            r2.Width -= e.Location.X - prevLocation.X;
                        }
                        if (resizeMode == ResizeMode.Right)
                            r2.Width += e.Location.X - prevLocation.X;

                        currentItem.PreviewBounds = r2;

                    }
                    if (moveMode)
                    {

                        cur = Cursors.SizeAll;

                        Rectangle r2 = lastBounds;
                        if (EnableChangeItemHeader)
                            r2.Offset(e.Location.X - prevLocation.X, e.Location.Y - prevLocation.Y);
                        else
                            r2.Offset(e.Location.X - prevLocation.X, 0);
                        lastBounds = r2;

                        // Snaps the preview to the row that holds more of it. With 18-pixel rows,
                        // a bar whose top is 5 pixels into row A (13 pixels of overlap) and whose
                        // bottom is 5 pixels into row B snaps to the top of A. On a tie it snaps
                        // to B. If either edge is on no row, the preview stays unsnapped.
                        if (EnableChangeItemHeader)
                        {
                            Header h = GetHeader(lastBounds.Top);
                            Header h2 = GetHeader(lastBounds.Bottom);
                            if (h != null && h2 != null)
                            {
                                if (h.UI.Bounds.Bottom - lastBounds.Top > lastBounds.Bottom - h2.UI.Bounds.Top)
                                {
                                    r2.Y = h.UI.Bounds.Top;
                                }
                                else
                                {
                                    r2.Y = h2.UI.Bounds.Top;
                                }
                            }
                        }
                        currentItem.PreviewBounds = r2;

                    }
                }
            }
            // Hovering repaints only a strip around the pointer's path. With a button held, the
            // whole control is invalidated and painted at once through Update.
            if (e.Button == MouseButtons.None)
            {
                Rectangle invRect = GetInvalidateRect(e.Location);
                Invalidate(invRect);
            }
            else
            {
                Invalidate();
                Update();
            }
            Cursor = cur;
            prevLocation = e.Location;
        }

        public bool EnableChangeItemHeader
        {
            get { return enableChangeItemHeader; }
            set { enableChangeItemHeader = value; }
        }
        /// <summary>
        /// Hovering repaints a full-height strip from 10 pixels left of the smaller pointer x to 10
        /// pixels right of the larger one, so a move from 100 to 120 repaints 90 to 130. A move
        /// widens this to the full width, a left resize to 0 through the right bound plus 300, and
        /// a right resize up to the control's width.
        /// </summary>
        private Rectangle GetInvalidateRect(Point p)
        {
            Point p1 = p;
            Point p2 = prevLocation;

            int left = Math.Min(p1.X, p2.X) - 10;
            int right = Math.Max(p1.X, p2.X) + 10;
            
            if (moveMode)
            {
                left = 0;
                right = Width;
            }

            if (resizeMode == ResizeMode.Left)
            {
                left = 0;
                right += 300;
            }
            if (resizeMode == ResizeMode.Right)
            {
                right = Width;
            }

            return Rectangle.FromLTRB(left, 0, right, Height);
        }

        protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData)
        {
            // Escape cancels a running move or resize and is consumed; other keys go on to the
            // base class.
            if (keyData == System.Windows.Forms.Keys.Escape)
            {
                EndChanges();
                return true;
            }
            else return base.ProcessCmdKey(ref msg, keyData);                                    
        }

        /// <summary>
        /// Acts only while a move or resize is running. It clears the drag state and the preview,
        /// then refreshes so the item is drawn back at its stored times.
        /// </summary>
        private void EndChanges ()
        {
            if (moveMode || resizeMode != ResizeMode.None)
            {
                moveMode = false;
                resizeMode = ResizeMode.None;
                prevresizeMode = ResizeMode.None;
                if (currentItem != null) currentItem.PreviewBounds = Rectangle.Empty;
                currentItem = null;
                Refresh();                
            }
        }

        /// <summary>
        /// Finishes the gesture begun in OnMouseDown. A Ctrl click toggles a header released over
        /// the same header it was pressed on. A running drag is committed from its preview. A
        /// pressed arrow button released over itself scrolls to the nearest element of its row in
        /// its direction. EndChanges then clears the drag state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            BaseUI cur = HitTest(e.Location);

            if (ModifierKeys == System.Windows.Forms.Keys.Control)
            {

                if (cur is HeaderUI && mouseDownPoint != null)
                {
                    BaseUI c = HitTest (mouseDownPoint.Value);
                    if (c == cur )
                        cur.Selected = !cur.Selected;
                }
            }
            mouseDownPoint = null;
            previousSel = null;
            resizeHeadersWidth = false;

            if (currentItem != null)
            {
                DateTime start = GetDateTime(currentItem.PreviewBounds.Left);
                DateTime end = GetDateTime(currentItem.PreviewBounds.Right);
                // Nothing is committed unless the new start and end lie after Start. A drop at or
                // before the first slot, or beyond the last slot where GetDateTime returns the
                // default value, is discarded.
                if (start > this.Start && end > this.Start)
                {
                    if (currentItem.Item is Element)
                    {
                        (currentItem.Item as Element).Start = start;
                        (currentItem.Item as Element).End = end;

                        // Takes the row 2 pixels below the preview top, inside the snapped row,
                        // because GetHeader compares strictly. If no row is found, the element
                        // keeps its key.
                        Header h = GetHeader(currentItem.PreviewBounds.Y + 2);
                        if (h != null) (currentItem.Item as Element).Key = h.Key;
                    }


                    if (currentItem.Item is GroupItem)
                    {
                        // A group stores the Header object itself as its Key, while each member
                        // element takes the header's Key. All members take the group's new start
                        // and end.
                        Header h = GetHeader(currentItem.PreviewBounds.Y + 2);
                        if (h != null) (currentItem.Item as GroupItem).Key = h;


                        for (int i = 0; i < (currentItem.Item as GroupItem).Elements.Count; i++)
                        {
                            Element e2 = (currentItem.Item as GroupItem).Elements[i];
                            e2.Start = start;
                            e2.End = end;
                            if (h != null) e2.Key = h.Key;
                        }
                    }
                    
                    OnItemChanged(new ItemChangedEventArgs(currentItem.Item));
                }                
            }
            if (PressedButton != null)
            {
                BaseUI c = HitTest(e.Location);
                if (c != null && c.Item == PressedButton)
                {
                    // The arrow's Key must name a row laid out in the last paint, because
                    // headersDict holds only those rows.
                    Header h = headersDict[(c.Item as ButtonElement).Key];
                    List<Element> elements = GetHeaderElements(h.Key);
                    bool left = (c.Item as ButtonElement).Left;
                    Element minElement = null;
                    DateTime time1 = GetDateTime(c.Bounds.Left);
                    DateTime time2 = GetDateTime(c.Bounds.Right);
                    // Left arrow: among the row's elements ending before the time at the arrow's
                    // left edge, the one ending latest. Right arrow: among those starting after
                    // the time at its right edge, the one ending earliest.
                    foreach (Element item in elements)
                    {
                        if (left)
                        {
                            if (item.End < time1 && (minElement == null || item.End > minElement.End))
                                minElement = item;
                        }
                        if (!left)
                        {
                            if (item.Start > time2 && (minElement == null || item.End < minElement.End))
                                minElement = item;
                        }
                    }
                    if (minElement != null)
                    {
                        GoToElement(minElement);
                    }

                }
                PressedButton = null;
            }
            EndChanges();
            
        }

        /// <summary>
        /// Flips Collapsed and updates the headers that follow in Headers, up to the first one at
        /// the same or a shallower Level, so Headers must list each header's descendants right
        /// after it. A child with a parent takes visibility from that parent, already updated since
        /// parents come first. A child without one follows the toggled header.
        /// </summary>
        private void Toggle(Header header)
        {
            header.Collapsed = !header.Collapsed;
            int index = this.Headers.IndexOf(header);

            for (int i = index + 1; i < this.Headers.Count; i ++ )
            {
                Header h = this.Headers[i];
                if (h.Level <= header.Level) break;
                if (h.ParentHeader != null)
                    h.Visible = !h.ParentHeader.Collapsed && h.ParentHeader.Visible;
                else
                {
                    if (header.Collapsed)
                    {
                        h.Visible = false;
                    }
                    else
                    {
                        h.Visible = header.Visible;
                    }
                }
            }
        }
        

        /// <summary>
        /// Starts the gestures that OnMouseMove and OnMouseUp continue, and applies click
        /// selection: a plain click selects, exactly Shift selects a range, and exactly Ctrl
        /// toggles. Every press records prevLocation and mouseDownPoint, including a splitter
        /// press.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left && e.Location.X >= this.HeaderWidth - 2 && e.Location.X <= this.HeaderWidth + 2)
            {
                // Pressing within 2 pixels of the header column edge starts a splitter drag
                // instead of a selection.
                resizeHeadersWidth = true;
            }
            else
            {
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {

                    BaseUI cur = HitTest(e.Location);
                    if (cur != null)
                    {
                        if (cur is ButtonElementUI)
                        {
                            PressedButton = cur.Item as ButtonElement;
                        }
                        else
                        {
                            if (ModifierKeys != System.Windows.Forms.Keys.Control)
                            {
                                if (ModifierKeys != Keys.Shift)
                                {
                                    // A left click clears the whole selection. A right click keeps
                                    // it when the clicked UI is already in selectedUis, so an
                                    // existing multi-selection survives.
                                    if (e.Button == MouseButtons.Left)
                                    {
                                        ClearSelection();
                                        selectedUis.Clear();
                                    }
                                    Element fSelec = null;
                                    if (!selectedUis.Contains(cur))
                                    {
                                        ClearSelection();
                                        cur.Selected = true;
                                        if (cur is ElementUI)
                                        {
                                            fSelec = cur.Item as Element;
                                            fSelec.Series.SetSelected(true);
                                        }
                                    }

                                    // Clicking an element selects every element of its series and
                                    // their children, but only the clicked one is main-selected.
                                    // MainSelected and the row band in PaintChart use that flag.
                                    if (cur is ElementUI)
                                    {
                                        fSelec = cur.Item as Element;
                                        foreach (Element el in fSelec.Series.Elements)
                                        {
                                            el.UI.Selected = true;
                                            (el.UI as ElementUI).MainSelected = false;
                                            foreach (Element el2 in el.Elements)
                                            {
                                                el2.UI.Selected = true;
                                                (el2.UI as ElementUI).MainSelected = false;
                                            }
                                        }

                                        (fSelec.UI as ElementUI).MainSelected = true;
                                    }
                                    if (cur is HeaderUI)
                                    {
                                        // Only a click on the header's glyph collapses or expands
                                        // it; elsewhere on the header it is only selected.
                                        if ((cur as HeaderUI).GetGlyphRect().Contains(e.Location))
                                        {
                                            Toggle((cur as HeaderUI).Item as Header);
                                        }
                                    }
                                }
                                else
                                {
                                    Element elstart = cur.Item as Element;
                                    if (elstart != null)
                                    {
                                        List<Element> all = GetHeaderElements(elstart.Key);
                                        // all is not empty, because it holds the clicked element
                                        // itself. Its first element is the anchor unless a
                                        // selected element shares the row; then the last such
                                        // element in Selected becomes the anchor.
                                        Element elend = all[0];
                                        foreach (Element strt in Selected)
                                        {
                                            if (strt.Key.Equals(elstart.Key)) elend = strt;
                                        }
                                        // Swaps so that elend is the earlier anchor. Every row
                                        // element whose Start lies between the two anchors, both
                                        // included, becomes selected and main-selected.
                                        if (elend.Start > elstart.Start)
                                        {
                                            Element t = elend;
                                            elend = elstart;
                                            elstart = t;
                                        }
                                        foreach (Element item in all)
                                        {
                                            if (item.Start >= elend.Start && item.Start <= elstart.Start)
                                            {
                                                item.UI.Selected = true;
                                                (item.UI as ElementUI).MainSelected = true;
                                            }
                                        }
                                    }
                                    Header cur2 = cur.Item as Header;
                                    if (cur2 != null)
                                    {
                                        // Header range: the anchor is the first selected header,
                                        // or the first header when none is selected. Every header
                                        // whose row top lies between the two anchors is selected.
                                        Header y = Headers[0];
                                        if (SelectedHeaders.Count > 0) y = SelectedHeaders[0];
                                        if (y.UI.Bounds.Y > cur2.UI.Bounds.Y)
                                        {
                                            Header k = y;
                                            y = cur2;
                                            cur2 = k;
                                        }
                                        foreach (Header head in this.Headers)
                                        {
                                            if (head.UI != null && head.UI.Bounds.Y >= y.UI.Bounds.Y && head.UI.Bounds.Y <= cur2.UI.Bounds.Y)
                                            {
                                                head.UI.Selected = true;
                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {
                                if (cur is HeaderUI)
                                {
                                    // A Ctrl-press on a header only snapshots the selected header
                                    // rows; the toggle itself happens on mouse up.
                                    previousSel = new List<BaseUI>();
                                    foreach (BaseUI vis in this.visibleUI)
                                    {
                                        if (vis is HeaderUI)
                                        {
                                            if (vis.Selected && !previousSel.Contains(vis))
                                                previousSel.Add(vis);
                                        }
                                    }
                                }
                                else
                                {
                                    // Other UIs toggle at once under Ctrl, and an element also
                                    // toggles its main-selected flag.
                                    cur.Selected = !cur.Selected;
                                }
                                if (cur is ElementUI) (cur as ElementUI).MainSelected = !(cur as ElementUI).MainSelected;
                            }
                        }

                        // The refresh rebuilds selectedUis from the new flags before
                        // SelectionChanged handlers read the selection properties.
                        Refresh();
                        OnSelChanged();
                    }
                }
            }
            prevLocation = e.Location;
            mouseDownPoint = e.Location;
        }
        /// <summary>
        /// Collects main-selected elements reachable from selectedUis. Each selected element UI
        /// contributes itself when main-selected, plus every main-selected member of its series,
        /// without duplicates. Only rows laid out in the last paint are seen.
        /// </summary>
        [Browsable (false)]
        public List<Element> MainSelected
        {
            get 
            {
                List<Element> res = new List<Element>();
                foreach (BaseUI s in selectedUis)
                {
                    if (s is ElementUI)
                    {
                        Element e = s.Item as Element;
                        if ((s as ElementUI).MainSelected && !res.Contains(e)) res.Add (e);
                        foreach (Element e2 in e.Series.Elements)
                        {
                            if ((e2.UI as ElementUI).MainSelected && !res.Contains(e2))
                            {
                                res.Add(e2);
                            }
                        }
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// Scrolls horizontally to the time's unscrolled body x, which puts that time at the left
        /// edge of the body. A time with no slot gives x 0 and scrolls to the start.
        /// </summary>
        public void GoToDateTime(DateTime time)
        {
            int x = GetXPos (time, false);
            int value = -1;
            if (x < 0)
                value = -x;
            else
            {
                value = x;
            }

            if (value >= 0)
            {               

                LockWindowUpdate(this.Handle);
                int y = this.AutoScrollPosition.Y;
                this.AutoScrollPosition = new Point(value, y);
                LockWindowUpdate(IntPtr.Zero);
                Refresh();
            }
        }

        /// <summary>
        /// Scrolls to the element's start and to its row. The row y from GetYPos minus headerY is
        /// index times row height, so row 5 at YScale 1 gives 90. headersDict throws
        /// KeyNotFoundException when the element's row was not laid out in the last paint.
        /// </summary>
        public void GoToElement(Element elem)
        {
            int x = GetXPos(elem.Start, false);
            int value = -1;
            if (x < 0)
                value = -x;
            else
            {
                value = x;
            }

            int y = GetYPos(headersDict[elem.Key], false);
            int value2 = 0;
            if (y < 0)
                value2 = -y;         
            else
            {
                value2 = y;                
            }
            value2 -= headerY;
            if (value >= 0 || value2 >= 0)
            {
                LockWindowUpdate(this.Handle);
                this.AutoScrollPosition = new Point(value, value2);               
                LockWindowUpdate(IntPtr.Zero);
                Refresh();
            }
        }

        /// <summary>
        /// Sets only the vertical scroll, to the row's offset below headerY. The first row gives 0
        /// and causes neither a scroll nor a refresh.
        /// </summary>
        public void GoToHeader(Header h)
        {
            
            int y = GetYPos(h, false);
            int value2 = 0;
            if (y < 0)
                value2 = -y;
            else
            {
                value2 = y;
            }
            value2 -= headerY;
            if (value2 > 0)
            {
                LockWindowUpdate(this.Handle);
                this.VerticalScroll.Value = value2;                
                LockWindowUpdate(IntPtr.Zero);
                Refresh();
            }
        }

        /// <summary>
        /// Flattens the series into their elements and the direct children of those elements, in
        /// series order.
        /// </summary>
        public List<Element> GetAllElements ()
        {
            List<Element> res = new List<Element>();
            foreach (Series s in this.Series)
            {
                foreach (Element e in s.Elements)
                {
                    res.Add(e);
                    foreach (Element e2 in e.Elements)
                    {
                        res.Add(e2);
                    }
                }
            }
            return res;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);            
        }
        
        /// <summary>
        /// Matches keys with Equals over all elements and sorts the result by Start, so index 0 is
        /// the earliest element of the row.
        /// </summary>
        public List<Element> GetHeaderElements(object key)
        {
            List<Element> res = new List<Element>();
            foreach (Element e in GetAllElements())
            {
                if (e.Key.Equals(key))
                    res.Add(e);
            }
            res.Sort((x, y) => x.Start.CompareTo(y.Start));
            return res;
        }

        /// <summary>
        /// Header UIs in selectedUis whose Selected flag is set, each header listed once.
        /// </summary>
        [Browsable (false)]
        public List<Header> SelectedHeaders
        {
            get 
            {
                List<Header> res = new List<Header>();
                foreach (BaseUI s in selectedUis)
                {
                    if (s is HeaderUI)
                    {
                        Header e = s.Item as Header;
                        if (s.Selected && !res.Contains(e)) res.Add(e);                        
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Like MainSelected, but uses the Selected flag, so it also includes the series members
        /// that a click highlights.
        /// </summary>
        [Browsable(false)]
        public List<Element> Selected
        {
            get
            {
                List<Element> res = new List<Element>();
                foreach (BaseUI s in selectedUis)
                {
                    if (s is ElementUI)
                    {
                        Element e = s.Item as Element;
                        if (s.Selected && !res.Contains(e)) res.Add(e);
                        foreach (Element e2 in e.Series.Elements)
                        {
                            if (e2.UI.Selected && !res.Contains(e2))
                            {
                                res.Add(e2);
                            }
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Group UIs in selectedUis whose Selected flag is set, each group listed once.
        /// </summary>
        [Browsable(false)]
        public List<GroupItem> SelectedGroups
        {
            get
            {
                List<GroupItem> res = new List<GroupItem>();
                foreach (BaseUI s in selectedUis)
                {
                    if (s is GroupItemUI)
                    {
                        GroupItem e = s.Item as GroupItem;
                        if (s.Selected && !res.Contains(e)) res.Add(e);                        
                    }
                }
                return res;
            }
        }


        /// <summary>
        /// The list that ClearSelection works on; it is separate from selectedUis, which BuildChart
        /// rebuilds.
        /// </summary>
        internal List<BaseUI> SelectedUI = new List<BaseUI>();

        /// <summary>
        /// Resets Selected on each UI in SelectedUI, except the ones found in ignore.
        /// </summary>
        public void ClearSelection(List<BaseUI> ignore = null)
        {
            for (int i = SelectedUI.Count - 1; i >= 0;i--)
            {
                if (ignore == null || !ignore.Contains(SelectedUI[i])) SelectedUI[i].Selected = false;                
            }
        }

        
        
        /// <summary>
        /// Steps of 0.5, guarded at 0.5: from 1.0 it goes to 0.5 and then no further.
        /// </summary>
        private void bHMinus_Click(object sender, EventArgs e)
        {
            if (XScale > 0.5)
                XScale -= 0.5;
            Refresh();
        }

        private void bHPlus_Click(object sender, EventArgs e)
        {
            // There is no upper bound on this step, unlike the zoom editor, whose range ends at
            // 4.0.
            XScale += 0.5;
            Refresh();
        }

        private void bVPlus_Click(object sender, EventArgs e)
        {
            YScale += 0.5;            
            Refresh();
        }

        private void bVMinus_Click(object sender, EventArgs e)
        {
            if (YScale > 0.5) YScale -= 0.5;
            Refresh();
        }

        /// <summary>
        /// Converts the editor position through GetXScale: position 4 gives 1000 / 1000 = 1.0.
        /// </summary>
        private void zH_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            double value = GetXScale( (int) e.NewValue) / 1000d;
            if (XScale != value)
            {
                XScale = value;
                Refresh();
            }
        }

        private void zV_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // The editor value must be a boxed int; position 15 gives YScale 1.5.
            if (YScale != (int)e.NewValue / 10d)
            {
                YScale = (int)e.NewValue / 10d;
                Refresh();
            }
        }

        /// <summary>
        /// ActivateControl always reports success, and ActiveControl always returns this control
        /// and ignores assignments.
        /// </summary>
        bool IContainerControl.ActivateControl(Control active)
        {
            return true;
        }

        Control IContainerControl.ActiveControl
        {
            get { return this; }
            set { }
        }

        
        /// <summary>
        /// Clears the chart's lists whether or not disposing is true. Headers and Series are the
        /// list objects the caller may have assigned, so those are emptied too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            this.Headers.Clear();
            this.Series.Clear();
            this.visibleUI.Clear();
            this.Dates.Clear();
            this.headersDict.Clear();
            this.times.Clear();
            this.ElementAtCursor = null;

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GanttChartView
            // 
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));            
            this.Name = "GanttChartView";
            this.Size = new System.Drawing.Size(657, 503);            
            this.ResumeLayout(false);

        }        
    }
}
