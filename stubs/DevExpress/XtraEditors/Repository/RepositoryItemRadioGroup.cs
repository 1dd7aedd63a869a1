// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup: the settings and choices of a RadioGroup.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();

        internal override BaseEdit CreateEditorControl()
        {
            return new RadioGroup();
        }
    }
}
