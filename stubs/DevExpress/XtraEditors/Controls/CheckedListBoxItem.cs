// Stands in for DevExpress.XtraEditors.Controls.CheckedListBoxItem: a value with its shown text and check state in a CheckedListBoxControl.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public class CheckedListBoxItem : ListBoxItem
    {
        private CheckState checkState = CheckState.Unchecked;

        public CheckedListBoxItem()
        {
        }

        public CheckedListBoxItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        internal CheckedListBoxControl Owner { get; set; }

        public string Description { get; set; }

        public CheckState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value) return;
                checkState = value;
                if (Owner != null)
                {
                    int index = Owner.Items.IndexOf(this);
                    if (index >= 0 && Owner.GetItemCheckState(index) != value) Owner.SetItemCheckState(index, value);
                }
            }
        }

        internal void SetCheckState(CheckState value)
        {
            checkState = value;
        }

        public override string ToString()
        {
            return Description ?? (Value == null ? string.Empty : Value.ToString());
        }
    }
}
