// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IImageSourceProvider (Actipro
// SyntaxEditor for WPF): gives the icon of a completion item.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IImageSourceProvider
    {
    }
}
