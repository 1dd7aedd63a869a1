using System.ComponentModel;
using DevExpress.XtraEditors;
using Calculation.BaseControls.Toolkit;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Push button. Values.Text and Values.Image, where set, are what the button shows.
    /// </summary>
    public class IxsafenButton : SimpleButton
    {
        private readonly ButtonValues values;

        public IxsafenButton()
        {
            values = new ButtonValues(ApplyValues);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ButtonValues Values
        {
            get { return values; }
        }

        private void ApplyValues()
        {
            if (!string.IsNullOrEmpty(values.Text)) base.Text = values.Text;
            if (values.Image != null) Image = values.Image;
        }
    }
}
