// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit: the settings of a TimeEdit.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit()
        {
            DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            DisplayFormat.FormatString = "T";
            EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            EditFormat.FormatString = "T";
        }

        internal override BaseEdit CreateEditorControl()
        {
            return new TimeEdit();
        }
    }
}
