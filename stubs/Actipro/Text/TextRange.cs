// Stand-in for ActiproSoftware.Text.TextRange (Actipro SyntaxEditor): a range of offsets.
using System;

namespace ActiproSoftware.Text
{
    public struct TextRange
    {
        private readonly int startOffset;
        private readonly int endOffset;

        public TextRange(int startOffset, int endOffset)
        {
            this.startOffset = startOffset;
            this.endOffset = endOffset;
        }

        public int StartOffset
        {
            get { return startOffset; }
        }

        public int EndOffset
        {
            get { return endOffset; }
        }

        internal int FirstOffset
        {
            get { return Math.Min(startOffset, endOffset); }
        }

        internal int Length
        {
            get { return Math.Abs(endOffset - startOffset); }
        }
    }
}
