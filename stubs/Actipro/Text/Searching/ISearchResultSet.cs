// Stand-in for ActiproSoftware.Text.Searching.ISearchResultSet (Actipro SyntaxEditor): results of a search.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Searching
{
    public interface ISearchResultSet
    {
        IList<ISearchResult> Results { get; }
    }
}
