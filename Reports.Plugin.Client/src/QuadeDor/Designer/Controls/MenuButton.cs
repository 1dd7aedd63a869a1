using System.Windows.Forms;

namespace QuadeDor.Designer.Controls
{
    /// <summary>
    /// The small button shown on a selected item that opens its menu.
    /// </summary>
    public class MenuButton : Button
    {
    }
}
