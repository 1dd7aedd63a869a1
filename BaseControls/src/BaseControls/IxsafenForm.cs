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
    }
}
