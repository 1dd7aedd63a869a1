// Stands in for DevExpress.XtraEditors.CheckedListBoxControl: a WinForms checked list box of CheckedListBoxItems.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private readonly CheckedListBoxItemCollection items;

        public CheckedListBoxControl()
        {
            items = new CheckedListBoxItemCollection(this, base.Items);
        }

        public new CheckedListBoxItemCollection Items
        {
            get { return items; }
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            CheckedListBoxItem item = items[ice.Index];
            if (item != null) item.SetCheckState(ice.NewValue);
            base.OnItemCheck(ice);
        }
    }
}
