// Stand-in for a line of the Actipro SyntaxEditor text snapshot.
namespace ActiproSoftware.Text
{
    internal class TextSnapshotLine : ITextSnapshotLine
    {
        private readonly string text;
        private readonly int startOffset;

        public TextSnapshotLine(string text, int startOffset)
        {
            this.text = text;
            this.startOffset = startOffset;
        }

        public string Text
        {
            get { return text; }
        }

        public int StartOffset
        {
            get { return startOffset; }
        }
    }
}
