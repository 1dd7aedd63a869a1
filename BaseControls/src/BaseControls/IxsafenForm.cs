using System;
using System.Drawing;
using DevExpress.XtraEditors;

namespace BaseControls
{
    /// <summary>
    /// Base of the program's forms and dialogs.
    /// </summary>
    public class IxsafenForm : XtraForm
    {
        /// <summary>
        /// The form cannot be made larger than the size given.
        /// </summary>
        protected void SetMaxSize(Size size)
        {
            MaximumSize = size;
        }

        /// <summary>
        /// Mono ends a modal dialog, and enables its owner, only once every OnClosed has returned: when a subclass's
        /// throws after this (a dialog refusing its values), the dialog would stay shown over a disabled owner. As on
        /// Windows, it ends all the same.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (Modal)
                BeginInvoke((Action)(() =>
                {
                    if (!IsDisposed && Visible)
                    {
                        Hide();
                        if (Owner != null)
                            Owner.Enabled = true;
                    }
                }));
        }
    }
}
