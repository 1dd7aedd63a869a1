// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.PasteFromClipboardAction
// (Actipro SyntaxEditor for WPF): replaces the selection with the text of the clipboard.
using System.Windows;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class PasteFromClipboardAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            if (!Clipboard.ContainsText())
                return;
            EditorView v = (EditorView)view;
            v.DeleteSelectedText(TextChangeTypes.Paste);
            v.Document.InsertText(TextChangeTypes.Paste, v.Offset, Clipboard.GetText());
        }
    }
}
