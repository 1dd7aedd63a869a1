// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.CommentLinesAction (Actipro
// SyntaxEditor for WPF): puts "//" before each line of the selection.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class CommentLinesAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            EditorView v = (EditorView)view;
            int first, last;
            GetSelectedLines(v, out first, out last);
            for (int line = last; line >= first; line--)
                v.Document.InsertText(TextChangeTypes.Paste, v.Snapshot.Lines[line].StartOffset, "//");
        }
    }
}
