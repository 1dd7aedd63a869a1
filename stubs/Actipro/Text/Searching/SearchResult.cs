// Stand-in for a search result of Actipro SyntaxEditor.
namespace ActiproSoftware.Text.Searching
{
    internal class SearchResult : ISearchResult
    {
        private readonly TextRange textRange;

        public SearchResult(TextRange textRange)
        {
            this.textRange = textRange;
        }

        public TextRange TextRange
        {
            get { return textRange; }
        }
    }
}
