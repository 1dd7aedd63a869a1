// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IEditorView (Actipro SyntaxEditor for WPF):
// a view of the document with its selection.
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorView
    {
        ITextSnapshot CurrentSnapshot { get; }

        TextPosition FirstVisiblePosition { get; set; }

        IEditorViewSelection Selection { get; }

        void ExecuteEditAction(EditActionBase action);

        void DeleteSelectedText(TextChangeTypes type);
    }
}
