/*
 * Contract for a holder of a settable DevExpress popup menu.
 */
using DevExpress.XtraBars;

namespace Calculation.Controls.CommonControls
{
    public interface IPopupMenu
    {
        PopupMenu PopupMenu { get; set; }
    }
}
