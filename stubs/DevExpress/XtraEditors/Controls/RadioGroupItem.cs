// Stands in for DevExpress.XtraEditors.Controls.RadioGroupItem: one choice of a RadioGroup, a value and its caption.
namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; set; }

        public string Description { get; set; }
    }
}
