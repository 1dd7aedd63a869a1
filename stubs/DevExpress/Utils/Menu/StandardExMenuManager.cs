// Stands in for DevExpress.Utils.Menu.StandardExMenuManager: shows a popup menu over a control.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public class StandardExMenuManager
    {
        public static readonly StandardExMenuManager Default = new StandardExMenuManager();

        public void ShowPopupMenu(DXPopupMenu menu, Control control, Point pos)
        {
            menu.ShowPopup(control, pos);
        }
    }
}
