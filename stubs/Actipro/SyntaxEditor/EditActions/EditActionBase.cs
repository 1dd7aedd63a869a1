// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.EditActionBase (Actipro
// SyntaxEditor for WPF): an edit command run on a view.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public abstract class EditActionBase
    {
        public abstract void Execute(IEditorView view);

        /// <summary>
        /// First and last line that the selection of the view touches.
        /// </summary>
        internal static void GetSelectedLines(EditorView view, out int first, out int last)
        {
            ActiproSoftware.Text.TextRange range = view.TextRange;
            first = view.Snapshot.OffsetToPosition(range.FirstOffset).Line;
            last = view.Snapshot.OffsetToPosition(range.FirstOffset + range.Length).Line;
        }
    }
}
