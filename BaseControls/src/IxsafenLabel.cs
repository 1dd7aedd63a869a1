using System.ComponentModel;
using DevExpress.XtraEditors;
using Calculation.BaseControls.Toolkit;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Label; Values.Text, where set, is the text it shows.
    /// </summary>
    public class IxsafenLabel : LabelControl
    {
        private readonly ButtonValues values;

        public IxsafenLabel()
        {
            values = new ButtonValues(() => Text = values.Text);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ButtonValues Values
        {
            get { return values; }
        }
    }
}
