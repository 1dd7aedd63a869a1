using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// List of items with a check box each.
    /// </summary>
    public class IxsafenCheckedListbox : CheckedListBox
    {
    }
}
