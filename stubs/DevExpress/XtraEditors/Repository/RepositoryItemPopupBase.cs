// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPopupBase: the settings of an editor with a drop-down.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase()
        {
            Buttons.Clear();
            Buttons.AddDefault(new EditorButton(ButtonPredefines.Combo));
        }
    }
}
