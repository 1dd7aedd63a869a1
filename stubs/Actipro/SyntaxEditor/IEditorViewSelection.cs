// Stand-in for the selection of an Actipro SyntaxEditor view: from an anchor to the caret.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorViewSelection
    {
        TextPosition StartPosition { get; set; }

        int EndOffset { get; }

        TextRange TextRange { get; }

        void SelectRange(TextRange range);

        void SelectToLineStart();
    }
}
