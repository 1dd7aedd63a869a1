// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider (Actipro
// SyntaxEditor for WPF): gives the description of a completion item.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IContentProvider
    {
        object GetContent();
    }
}
