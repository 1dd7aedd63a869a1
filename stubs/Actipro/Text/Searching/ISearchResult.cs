// Stand-in for ActiproSoftware.Text.Searching.ISearchResult (Actipro SyntaxEditor): one match.
namespace ActiproSoftware.Text.Searching
{
    public interface ISearchResult
    {
        TextRange TextRange { get; }
    }
}
