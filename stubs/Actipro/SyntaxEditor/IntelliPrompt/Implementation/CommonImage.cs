// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage
// (Actipro SyntaxEditor for WPF): the built-in completion icons.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public enum CommonImage
    {
        MethodPublic
    }
}
