/*
 * A scrollable DevExpress panel that meets the resizable-control and initialization interfaces
 * with fixed answers and no behavior of its own.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils.Controls;
using DevExpress.Utils;

namespace Calculation.Controls.FormsDesigner.Controls
{
  public class FormPanel : XtraScrollableControl, IXtraResizableControl, ISupportInitialize
  {
    public FormPanel() {}

        #region IXtraResizableControl Members

        /// <summary>
        /// Handlers are discarded on add, so subscribers never get a change notification.
        /// </summary>
        event EventHandler IXtraResizableControl.Changed
        {
            add { }
            remove { }
        }

    bool IXtraResizableControl.IsCaptionVisible
    {
        get { return false; }
    }

        /// <summary>
        /// Both size bounds return Size.Empty, zero width and height.
        /// </summary>
        Size IXtraResizableControl.MaxSize
        {
            get { return Size.Empty; }
        }

        Size IXtraResizableControl.MinSize
        {
            get { return Size.Empty; }
        }

        /// <summary>
        /// Batch initialization does nothing, so no state is deferred until EndInit.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        #endregion
    }
}
