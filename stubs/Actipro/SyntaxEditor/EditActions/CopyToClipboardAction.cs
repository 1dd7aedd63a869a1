// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions.CopyToClipboardAction (Actipro
// SyntaxEditor for WPF): copies the selected text.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class CopyToClipboardAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            string text = ((EditorView)view).SelectedText;
            if (text.Length > 0)
                Clipboard.SetText(text);
        }
    }
}
