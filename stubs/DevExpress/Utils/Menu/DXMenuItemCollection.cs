// Stands in for DevExpress.Utils.Menu.DXMenuItemCollection: the items of a menu.
using System.Collections.ObjectModel;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItemCollection : Collection<DXMenuItem>
    {
    }
}
