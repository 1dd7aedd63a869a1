/*
 * Image viewer built on KpImageViewer that reports fixed size limits to DevExpress layout through
 * IXtraResizableControl. It also exposes a Changed event backed by a private delegate field.
 */
using System;
using System.Windows.Forms;
using Service;
using System.Drawing;
using Calculation.BaseControls;
using DevExpress.Utils.Controls;


namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormImageViewer : KpImageViewer, IXtraResizableControl
    {
        EventHandler changed;

        public event EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        Size IXtraResizableControl.MaxSize
        {
            get
            {
                // Together with MinSize, this bounds layout sizing between 16 by 16 and 10000 by
                // 10000 pixels.
                return new Size(10000, 10000);
            }
        }

        bool IXtraResizableControl.IsCaptionVisible
        {
            get
            {
                return true;
            }
        }

        Size IXtraResizableControl.MinSize
        {
            get
            {
                return new Size(16, 16);
            }
        }


    }
}
