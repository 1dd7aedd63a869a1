/*
 * Paints a status icon beside each visible header of the linked chart and flips a blink flag on
 * every timer tick, about once a second, then repaints. A header whose view has Blink set
 * alternates between its blink image and its normal status image; other headers always show the
 * normal image. GanttControl must be assigned before the control paints outside design mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GanttChart
{
    public partial class StatusControl : UserControl
    {
        private GanttChartControl gantt;
        private bool blink = false;

        public StatusControl()
        {
            InitializeComponent();

            this.SetStyle(ControlStyles.OptimizedDoubleBuffer |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.Selectable | ControlStyles.UserPaint, true);
            this.DoubleBuffered = true;
        }

        public GanttChartControl GanttControl
        {
            get { return this.gantt; }
            set { this.gantt = value; }
        }

        /// <summary>
        /// Icons are drawn at X 1, and their Y follows each header's view position shifted up by 80
        /// pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int offsetIcon = 80;
            base.OnPaint(e);
            if(!this.DesignMode)
            {
                Graphics g = e.Graphics;

                if (this.GanttControl.VisibleHeaders != null)
                {
                    foreach (Header h in this.GanttControl.VisibleHeaders)
                    {
                        if (h.UI == null) continue;
                        // Example: a header view at top 100 with height 20 gives 100 + (10 - 8) +
                        // 1 - 80 = 23.
                        Point start = new Point(1, (h.UI.Bounds.Top + (h.UI.Bounds.Height / 2-8)+1-offsetIcon));
                        // A missing image draws nothing, so that phase of the blink leaves the row
                        // empty.
                        if (blink && ((h.UI as HeaderUI).Blink))
                        { 
                            if((h.UI as HeaderUI).BlinkStatusImage!=null)
                                g.DrawImage((h.UI as HeaderUI).BlinkStatusImage,start);                        
                        }
                        else
                        {
                            if((h.UI as HeaderUI).StatusImage != null)
                                g.DrawImage((h.UI as HeaderUI).StatusImage, start);
                        }


                    }
                }
            }
        }       

        /// <summary>
        /// Refresh repaints right away, so every blinking header switches image on the same tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.blink = !this.blink;
            Refresh();
        }
    }
}
