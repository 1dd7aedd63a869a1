// Stands in for DevExpress.XtraEditors.Controls.EditorButtonCollection: the buttons of a ButtonEdit, reporting every change.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButtonCollection : Collection<EditorButton>
    {
        // True while the collection holds only the button the editor creates by default.
        private bool defaultOnly;

        public event EventHandler CollectionChanged;

        // The designer lists all buttons with AddRange, so it replaces the default button.
        public void AddRange(EditorButton[] buttons)
        {
            if (defaultOnly) Clear();
            foreach (EditorButton b in buttons) Add(b);
        }

        internal void AddDefault(EditorButton button)
        {
            Add(button);
            defaultOnly = true;
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            base.InsertItem(index, item);
            item.Changed += ItemChanged;
            OnCollectionChanged();
        }

        protected override void SetItem(int index, EditorButton item)
        {
            this[index].Changed -= ItemChanged;
            base.SetItem(index, item);
            item.Changed += ItemChanged;
            OnCollectionChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Changed -= ItemChanged;
            base.RemoveItem(index);
            OnCollectionChanged();
        }

        protected override void ClearItems()
        {
            foreach (EditorButton b in this) b.Changed -= ItemChanged;
            base.ClearItems();
            OnCollectionChanged();
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            defaultOnly = false;
            for (int i = 0; i < Count; i++) this[i].Index = i;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
