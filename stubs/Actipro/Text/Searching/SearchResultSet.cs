// Stand-in for the search result set of Actipro SyntaxEditor.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Searching
{
    internal class SearchResultSet : ISearchResultSet
    {
        private readonly List<ISearchResult> results = new List<ISearchResult>();

        public IList<ISearchResult> Results
        {
            get { return results; }
        }
    }
}
