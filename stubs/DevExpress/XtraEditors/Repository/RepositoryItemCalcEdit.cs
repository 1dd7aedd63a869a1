// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit: the settings of a number editor with a calculator popup.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCalcEdit : RepositoryItemPopupBase
    {
    }
}
