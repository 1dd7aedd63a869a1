// Stand-in for ActiproSoftware.Text.Searching.ISearchOptions (Actipro SyntaxEditor): what to find.
namespace ActiproSoftware.Text.Searching
{
    public interface ISearchOptions
    {
        string FindText { get; }

        bool MatchCase { get; }

        bool MatchWholeWord { get; }

        bool SearchUp { get; }
    }
}
