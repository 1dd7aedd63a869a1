// Stand-in for ActiproSoftware.Text.ISyntaxLanguage (Actipro SyntaxEditor): the language of a document.
namespace ActiproSoftware.Text
{
    public interface ISyntaxLanguage
    {
    }
}
