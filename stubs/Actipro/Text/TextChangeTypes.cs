// Stand-in for ActiproSoftware.Text.TextChangeTypes (Actipro SyntaxEditor): kinds of text change.
namespace ActiproSoftware.Text
{
    public enum TextChangeTypes
    {
        Delete,
        Paste
    }
}
