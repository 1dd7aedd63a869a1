using System.Windows.Forms;

namespace QuadeDor.Controls
{
    /// <summary>
    /// One page of options in a paged dialog: a panel with a caption.
    /// </summary>
    public class PageControlPage : Panel
    {
    }
}
