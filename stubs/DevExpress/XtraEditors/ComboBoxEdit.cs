// Stands in for DevExpress.XtraEditors.ComboBoxEdit: a text editor whose drop-down lists Properties.Items; picking one makes it the EditValue.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : PopupBaseEdit
    {
        private int selectedIndex = -1;

        public event EventHandler SelectedIndexChanged;

        public new RepositoryItemComboBox Properties
        {
            get { return (RepositoryItemComboBox)base.Properties; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= Properties.Items.Count) value = -1;
                EditValue = value == -1 ? null : Properties.Items[value];
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex == -1 ? null : Properties.Items[selectedIndex]; }
            set { EditValue = value; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemComboBox();
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            int index = Properties.Items.IndexOf(EditValue);
            if (index == -1 && EditValue != null)
            {
                for (int i = 0; i < Properties.Items.Count; i++)
                    if (Properties.Items[i] != null && Properties.Items[i].ToString() == EditValue.ToString()) { index = i; break; }
            }
            if (index != selectedIndex)
            {
                selectedIndex = index;
                Properties.RaiseSelectedIndexChanged(this);
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override Control CreatePopupControl()
        {
            ListBox list = new ListBox();
            list.IntegralHeight = false;
            foreach (object item in Properties.Items) list.Items.Add(item);
            list.Width = Math.Max(Width, 60);
            list.Height = Math.Min(Math.Max(Properties.Items.Count, 1), 8) * list.ItemHeight + 4;
            list.SelectedIndex = selectedIndex;
            list.Click += (s, e) =>
            {
                int index = list.SelectedIndex;
                ClosePopup();
                if (index >= 0) SelectedIndex = index;
            };
            return list;
        }
    }
}
