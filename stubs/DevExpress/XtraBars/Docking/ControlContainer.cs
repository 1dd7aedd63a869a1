// Stands in for DevExpress.XtraBars.Docking.ControlContainer: the client area of a dock panel that holds its controls.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public class ControlContainer : Panel
    {
    }
}
