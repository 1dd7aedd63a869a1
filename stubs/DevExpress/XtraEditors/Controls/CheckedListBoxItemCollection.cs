// Stands in for DevExpress.XtraEditors.Controls.CheckedListBoxItemCollection: the items of a CheckedListBoxControl.
using System.Collections;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public class CheckedListBoxItemCollection : IEnumerable
    {
        private readonly CheckedListBoxControl owner;
        private readonly CheckedListBox.ObjectCollection items;

        internal CheckedListBoxItemCollection(CheckedListBoxControl owner, CheckedListBox.ObjectCollection items)
        {
            this.owner = owner;
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public CheckedListBoxItem this[int index]
        {
            get { return items[index] as CheckedListBoxItem; }
        }

        public int Add(object item)
        {
            CheckedListBoxItem listItem = item as CheckedListBoxItem ?? new CheckedListBoxItem(item, item == null ? null : item.ToString());
            listItem.Owner = owner;
            int index = items.Add(listItem);
            if (listItem.CheckState != CheckState.Unchecked) owner.SetItemCheckState(index, listItem.CheckState);
            return index;
        }

        public int IndexOf(CheckedListBoxItem item)
        {
            return items.IndexOf(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
