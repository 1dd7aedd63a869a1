using System;
using DevExpress.XtraEditors;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Number box with up/down buttons; Minimum and Maximum bound the Value.
    /// </summary>
    public class IxsafenNumericUpDown : SpinEdit
    {
        public event EventHandler ValueChanged;

        public decimal Minimum
        {
            get { return Properties.MinValue; }
            set { Properties.MinValue = value; }
        }

        public decimal Maximum
        {
            get { return Properties.MaxValue; }
            set { Properties.MaxValue = value; }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
