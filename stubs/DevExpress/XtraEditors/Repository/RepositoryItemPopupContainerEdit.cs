// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit: the settings of a PopupContainerEdit (the panel it shows).
using System.Drawing;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }

        public bool CloseOnLostFocus { get; set; } = true;

        public bool CloseOnOuterMouseClick { get; set; } = true;

        public Size PopupFormMinSize { get; set; }
    }
}
