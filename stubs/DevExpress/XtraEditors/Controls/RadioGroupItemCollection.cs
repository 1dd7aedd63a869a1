// Stands in for DevExpress.XtraEditors.Controls.RadioGroupItemCollection: the choices of a RadioGroup.
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItemCollection : Collection<RadioGroupItem>
    {
        public void AddRange(RadioGroupItem[] items)
        {
            foreach (RadioGroupItem item in items) Add(item);
        }
    }
}
