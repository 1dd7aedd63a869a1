using System.ComponentModel;
using DevExpress.XtraEditors;
using Calculation.BaseControls.Toolkit;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Check box; Values.Text, where set, is its caption.
    /// </summary>
    public class IxsafenCheckBox : CheckEdit
    {
        private readonly ButtonValues values;

        public IxsafenCheckBox()
        {
            values = new ButtonValues(() => Properties.Caption = values.Text);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ButtonValues Values
        {
            get { return values; }
        }
    }
}
