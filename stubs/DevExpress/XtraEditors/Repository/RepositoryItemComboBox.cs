// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemComboBox: the settings and items of a ComboBoxEdit.
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();

        public event EventHandler SelectedIndexChanged;

        public int DropDownRows { get; set; } = 7;

        public AppearanceObject AppearanceDropDown { get; } = new AppearanceObject();

        internal void RaiseSelectedIndexChanged(object sender)
        {
            SelectedIndexChanged?.Invoke(sender, EventArgs.Empty);
        }

        internal override BaseEdit CreateEditorControl()
        {
            return new ComboBoxEdit();
        }
    }
}
