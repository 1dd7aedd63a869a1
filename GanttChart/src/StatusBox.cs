/*
 * A small picture box that flips between two images once per second using a Windows Forms timer
 * started in the constructor. HeaderUI owns one through its StatusBox property and disposes it
 * when that property is set to null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GanttChart
{
    class StatusBox:PictureBox
    {
        Image firstImage;
        Image secondImage;
        int imageStatus = 0;

        Timer t = new Timer();
        
        /// <summary>
        /// Fixed at 20 by 20 pixels with the image centered; the first image is shown at once,
        /// before the first tick.
        /// </summary>
        public StatusBox(Image firstImage, Image secondImage)
        {
            
            this.firstImage = firstImage;
            this.secondImage = secondImage;
            this.Width = 20;
            this.Height = 20;
            this.SizeMode = PictureBoxSizeMode.CenterImage;
            SetImage();
            t.Interval = 1000;
            t.Tick +=new EventHandler(t_Tick);
            t.Start(); 
        }

        /// <summary>
        /// imageStatus holds which image shows next: 0 shows the first and moves to 1, and 1 shows
        /// the second and moves back to 0.
        /// </summary>
        private void SetImage()
        {
            if (imageStatus == 0)
            {
                this.Image = this.firstImage;
                imageStatus = 1;
            }
            else if (imageStatus == 1)
            {
                this.Image = this.secondImage;
                imageStatus = 0;
            }
        }

        private void t_Tick(object sender, EventArgs e)
        {
            SetImage();
        }

        /// <summary>
        /// The timer is stopped and released before the base dispose, so no tick reaches a disposed
        /// box.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // unsubscribe

            t.Tick -= new EventHandler(t_Tick);
            t.Stop();
            t = null;
            base.Dispose(disposing);
        }
    }
}
