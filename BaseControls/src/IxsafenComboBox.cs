using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Drop-down list of Properties.Items.
    /// </summary>
    public class IxsafenComboBox : ComboBoxEdit
    {
        public ComboBoxItemCollection Items
        {
            get { return Properties.Items; }
        }
    }
}
