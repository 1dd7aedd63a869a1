// Stand-in for the text snapshot of Actipro SyntaxEditor: splits the text in lines, converts offsets
// and positions, and finds text.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Text
{
    internal class TextSnapshot : ITextSnapshot
    {
        private readonly string text;
        private readonly List<ITextSnapshotLine> lines = new List<ITextSnapshotLine>();

        public TextSnapshot(string text)
        {
            this.text = text ?? "";
            int start = 0;
            for (int i = 0; i < this.text.Length; i++)
            {
                if (this.text[i] == '\n')
                {
                    int end = i > start && this.text[i - 1] == '\r' ? i - 1 : i;
                    lines.Add(new TextSnapshotLine(this.text.Substring(start, end - start), start));
                    start = i + 1;
                }
            }
            lines.Add(new TextSnapshotLine(this.text.Substring(start), start));
        }

        public string Text
        {
            get { return text; }
        }

        public IList<ITextSnapshotLine> Lines
        {
            get { return lines; }
        }

        public TextPosition OffsetToPosition(int offset)
        {
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                if (offset >= lines[i].StartOffset)
                    return new TextPosition(i, Math.Min(offset - lines[i].StartOffset, lines[i].Text.Length));
            }
            return new TextPosition(0, 0);
        }

        public int PositionToOffset(TextPosition position)
        {
            int line = Math.Max(0, Math.Min(position.Line, lines.Count - 1));
            return lines[line].StartOffset + Math.Min(position.Character, lines[line].Text.Length);
        }

        /// <summary>
        /// Finds the next match from startOffset (the previous one when searching up); with canWrap
        /// the search goes on from the other end of the text.
        /// </summary>
        public ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap)
        {
            SearchResultSet res = new SearchResultSet();
            if (string.IsNullOrEmpty(options.FindText))
                return res;
            int found = Find(options, startOffset);
            if (found < 0 && canWrap)
                found = Find(options, options.SearchUp ? text.Length : 0);
            if (found >= 0)
                res.Results.Add(new SearchResult(new TextRange(found, found + options.FindText.Length)));
            return res;
        }

        private int Find(ISearchOptions options, int startOffset)
        {
            StringComparison cmp = options.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int pos = Math.Max(0, Math.Min(startOffset, text.Length));
            while (true)
            {
                int found;
                if (options.SearchUp)
                    found = pos == 0 ? -1 : text.LastIndexOf(options.FindText, pos - 1, pos, cmp);
                else
                    found = text.IndexOf(options.FindText, pos, cmp);
                if (found < 0)
                    return -1;
                if (!options.MatchWholeWord || IsWholeWord(found, options.FindText.Length))
                    return found;
                pos = options.SearchUp ? found + options.FindText.Length - 1 : found + 1;
            }
        }

        private bool IsWholeWord(int offset, int length)
        {
            bool before = offset == 0 || !IsWordChar(text[offset - 1]);
            bool after = offset + length >= text.Length || !IsWordChar(text[offset + length]);
            return before && after;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}
