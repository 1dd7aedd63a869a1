/*
 * Base dialog form whose constructor builds the bottom panel with its OK and Cancel buttons.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace QuadeDor.Forms
{
    public partial class BaseDialogForm : DevExpress.XtraEditors.XtraForm
    {
        public BaseDialogForm()
        {
            InitializeComponent();
        }
    }
}
