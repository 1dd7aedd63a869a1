// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.CutToClipboardAction (Actipro
// SyntaxEditor for WPF): copies the selected text and deletes it.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class CutToClipboardAction : CopyToClipboardAction
    {
        public override void Execute(IEditorView view)
        {
            base.Execute(view);
            view.DeleteSelectedText(TextChangeTypes.Delete);
        }
    }
}
