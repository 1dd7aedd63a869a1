// Stands in for DevExpress.XtraEditors.ListBoxControl: a WinForms list box.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class ListBoxControl : ListBox, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void UnSelectAll()
        {
            ClearSelected();
        }

        public object GetItemValue(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] : null;
        }
    }
}
