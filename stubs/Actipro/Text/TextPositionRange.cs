// Stand-in for ActiproSoftware.Text.TextPositionRange (Actipro SyntaxEditor): a range of positions.
namespace ActiproSoftware.Text
{
    public struct TextPositionRange
    {
        private readonly TextPosition startPosition;
        private readonly TextPosition endPosition;

        public TextPositionRange(TextPosition startPosition, TextPosition endPosition)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
        }

        public TextPosition StartPosition
        {
            get { return startPosition; }
        }

        public TextPosition EndPosition
        {
            get { return endPosition; }
        }
    }
}
