// Stand-in for ActiproSoftware.Text.ITextSnapshot (Actipro SyntaxEditor): the text at one moment.
using System.Collections.Generic;
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Text
{
    public interface ITextSnapshot
    {
        string Text { get; }

        IList<ITextSnapshotLine> Lines { get; }

        ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap);
    }
}
