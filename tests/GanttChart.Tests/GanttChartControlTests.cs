using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GanttChart;
using Xunit;

namespace GanttChart.Tests
{
    // The chart on a shown form (run under Xvfb). Body starts at x 400, hour slots are 100 px wide
    // at the default XScale 2, the first row lies at y 80..98.
    public class GanttChartControlTests : IDisposable
    {
        static readonly DateTime Day = new DateTime(2026, 1, 5);

        readonly Form form;
        readonly GanttChartControl chart;
        readonly Element element;

        public GanttChartControlTests()
        {
            form = new Form { Size = new Size(900, 400), StartPosition = FormStartPosition.Manual, Location = Point.Empty };
            chart = new GanttChartControl { Dock = DockStyle.Fill };
            form.Controls.Add(chart);
            chart.Start = Day;
            chart.End = Day.AddDays(1);
            chart.Headers.Add(new Header { Key = "r1", Caption = "Станок 1" });
            chart.Headers.Add(new Header { Key = "r2", Caption = "Станок 2" });
            Series s = new Series();
            element = new Element(Day.AddHours(1), Day.AddHours(2), "r1") { Caption = "Операция" };
            s.AddElement(element);
            s.AddElement(new Element(Day.AddHours(10), Day.AddHours(11), "r2") { Caption = "Операция 2" });
            chart.Series.Add(s);
            form.Show();
            Redraw();
        }

        public void Dispose()
        {
            SetShift(false);
            form.Dispose();
        }

        void Redraw()
        {
            chart.RefreshAll();
            Application.DoEvents();
        }

        static void Mouse(Control c, string method, int x, int y, MouseButtons button = MouseButtons.Left, int delta = 0)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, delta) });
        }

        // Holds or releases Shift in Mono's X11 keyboard state, which Control.ModifierKeys reads.
        static void SetShift(bool down)
        {
            Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            object keyboard = x11?.GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            if (keyboard == null) return;
            byte[] table = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
            table[(int)Keys.ShiftKey] = (byte)(down ? 0x80 : 0);
        }

        [Fact]
        public void HitTestFindsTheElementDrawnUnderAPoint()
        {
            BaseUI ui = chart.HitTest(new Point(550, 89));

            Assert.Same(element, ui.Item);
            Assert.IsType<HeaderUI>(chart.HitTest(new Point(100, 89)));
            Assert.Null(chart.HitTest(new Point(750, 89)));
        }

        [Fact]
        public void ClickOnElementSelectsItAndRaisesSelectionChanged()
        {
            int raised = 0;
            chart.SelectionChanged += (s, e) => raised++;

            Mouse(chart.GanttChartView, "OnMouseDown", 550, 89);
            Mouse(chart.GanttChartView, "OnMouseUp", 550, 89);

            Assert.Equal(1, raised);
            Assert.Equal(new[] { element }, chart.MainSelected);
            Assert.Contains(element, chart.Selected);
        }

        [Fact]
        public void ShiftDragMovesElementOneHourAndRaisesItemChanged()
        {
            BaseItem changed = null;
            chart.ItemChanged += (s, e) => changed = e.Object;
            Control view = chart.GanttChartView;

            Mouse(view, "OnMouseDown", 550, 89);
            SetShift(true);
            Mouse(view, "OnMouseMove", 550, 89);
            Mouse(view, "OnMouseMove", 650, 89);
            Mouse(view, "OnMouseUp", 650, 89);
            SetShift(false);

            Assert.Same(element, changed);
            Assert.Equal(Day.AddHours(2), element.Start);
            Assert.Equal(Day.AddHours(3), element.End);
        }

        [Fact]
        public void ShiftDragPastTheLastSlotLeavesTheElement()
        {
            Control view = chart.GanttChartView;

            Mouse(view, "OnMouseDown", 550, 89);
            SetShift(true);
            Mouse(view, "OnMouseMove", 550, 89);
            Mouse(view, "OnMouseMove", 2800, 89);
            Mouse(view, "OnMouseUp", 2800, 89);
            SetShift(false);

            Assert.Equal(Day.AddHours(2), element.End);
            Assert.Equal(Day.AddHours(1), element.Start);
        }

        [Fact]
        public void NewChartKeepsDefaultZoomAndShiftWheelZoomsIn()
        {
            Assert.Equal(2, chart.XScale);

            SetShift(true);
            Mouse(chart, "OnMouseWheel", 500, 89, MouseButtons.None, 120);
            SetShift(false);

            Assert.Equal(2.5, chart.XScale);
        }

        [Fact]
        public void ZoomPlusBetweenSliderStepsZoomsIn()
        {
            chart.XScale = 0.25;

            typeof(GanttChartControl).GetMethod("bHPlus_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(chart, new object[] { null, EventArgs.Empty });

            Assert.Equal(0.5, chart.XScale);
        }

        [Fact]
        public void GlyphClickCollapsesHeaderAndHidesChildRowWithoutParentHeader()
        {
            Header parent = chart.Headers[0], child = chart.Headers[1];
            child.Level = 1;
            parent.Childs.Add(child);
            Redraw();

            Mouse(chart.GanttChartView, "OnMouseDown", 25, 89);
            Mouse(chart.GanttChartView, "OnMouseUp", 25, 89);

            Assert.True(parent.Collapsed);
            Assert.False(child.Visible);
        }

        [Fact]
        public void ElementSetOnTopWithTopWidth3IsDrawn()
        {
            element.TopElement = TopElementStyle.TopWidth3;
            element.Color = Color.Red;
            Redraw();

            using (Bitmap bmp = new Bitmap(chart.GanttChartView.Width, chart.GanttChartView.Height))
            {
                chart.GanttChartView.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                Color c = bmp.GetPixel(550, 82);
                Assert.True(c.R > 200 && c.G < 100, c.ToString());
            }
        }

        [Fact]
        public void RangeWithinOneDayGetsItsDayBand()
        {
            chart.End = Day.AddHours(23);
            Redraw();

            Assert.IsType<DateItemUI>(chart.HitTest(new Point(500, 10)));
        }

        [Fact]
        public void GoToDateTimeScrollsTheTimeToTheBodyStart()
        {
            chart.GoToDateTime(Day.AddHours(10));
            Redraw();

            Assert.Equal("r2", (chart.HitTest(new Point(450, 107)).Item as Element)?.Key);
        }
    }
}
