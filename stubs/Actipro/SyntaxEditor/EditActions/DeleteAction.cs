// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.DeleteAction (Actipro
// SyntaxEditor for WPF): deletes the selection, or the character after the caret.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class DeleteAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            EditorView v = (EditorView)view;
            if (v.TextRange.StartOffset != v.TextRange.EndOffset)
                v.DeleteSelectedText(TextChangeTypes.Delete);
            else if (v.Offset < v.Snapshot.Text.Length)
                v.Document.DeleteText(TextChangeTypes.Delete, v.Offset, 1);
        }
    }
}
