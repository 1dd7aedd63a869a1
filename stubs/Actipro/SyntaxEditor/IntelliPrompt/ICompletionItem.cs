// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionItem (Actipro
// SyntaxEditor for WPF): an entry of the completion list.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICompletionItem
    {
        string Text { get; }

        object Tag { get; }
    }
}
