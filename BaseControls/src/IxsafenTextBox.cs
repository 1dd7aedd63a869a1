using DevExpress.XtraEditors;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Text box with optional buttons (Properties.Buttons) beside the text.
    /// </summary>
    public class IxsafenTextBox : ButtonEdit
    {
        public IxsafenTextBox()
        {
            Properties.Buttons.Clear();
        }

        public bool ReadOnly
        {
            get { return Properties.ReadOnly; }
            set { Properties.ReadOnly = value; }
        }
    }
}
