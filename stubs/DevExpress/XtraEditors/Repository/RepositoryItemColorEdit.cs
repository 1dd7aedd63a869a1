// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemColorEdit: the settings of a colour editor, a combo box of the known colours.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemColorEdit : RepositoryItemComboBox
    {
        public RepositoryItemColorEdit()
        {
            foreach (System.Drawing.KnownColor k in System.Enum.GetValues(typeof(System.Drawing.KnownColor)))
                Items.Add(System.Drawing.Color.FromKnownColor(k));
        }
    }
}
