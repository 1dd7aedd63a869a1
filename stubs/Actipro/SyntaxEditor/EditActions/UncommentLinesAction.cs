// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.UncommentLinesAction (Actipro
// SyntaxEditor for WPF): removes the "//" that starts a line (after its indent) from each line of the
// selection.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class UncommentLinesAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            EditorView v = (EditorView)view;
            int first, last;
            GetSelectedLines(v, out first, out last);
            for (int line = last; line >= first; line--)
            {
                ITextSnapshotLine l = v.Snapshot.Lines[line];
                int indent = l.Text.Length - l.Text.TrimStart().Length;
                if (l.Text.Substring(indent).StartsWith("//"))
                    v.Document.DeleteText(TextChangeTypes.Delete, l.StartOffset + indent, 2);
            }
        }
    }
}
