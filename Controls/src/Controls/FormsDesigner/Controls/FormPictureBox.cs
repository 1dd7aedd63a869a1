/*
 * Picture box that works as a resizable item in DevExpress layouts. It reports a visible caption,
 * accepts sizes from 16 by 16 up to 10000 by 10000, and exposes a public Changed event backed by
 * its own handler field.
 */
using DevExpress.Utils.Controls;
using System;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.Controls
{
   public class FormPictureBox:PictureBox, IXtraResizableControl
    {
        bool IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }
        private EventHandler changed;

        public event EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }
        System.Drawing.Size IXtraResizableControl.MaxSize
        {
            get
            {
                return new System.Drawing.Size(10000, 10000);
            }
        }

        System.Drawing.Size IXtraResizableControl.MinSize
        {
            get
            {
                return new System.Drawing.Size(16, 16);
            }
        }
    }
}
