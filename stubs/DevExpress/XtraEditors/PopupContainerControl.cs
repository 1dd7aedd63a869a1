// Stands in for DevExpress.XtraEditors.PopupContainerControl: the panel a PopupContainerEdit shows in its popup.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class PopupContainerControl : Panel
    {
        public PopupContainerControl()
        {
            Visible = false;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public PopupContainerEdit OwnerEdit { get; internal set; }
    }
}
