// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.ICaret (Actipro SyntaxEditor for WPF): the
// caret of the active view.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface ICaret
    {
        int Offset { get; set; }

        TextPosition Position { get; }
    }
}
