// Stand-in for ActiproSoftware.Text.TextPosition (Actipro SyntaxEditor): zero-based line and character.
namespace ActiproSoftware.Text
{
    public struct TextPosition
    {
        private readonly int line;
        private readonly int character;

        public TextPosition(int line, int character)
        {
            this.line = line;
            this.character = character;
        }

        public int Line
        {
            get { return line; }
        }

        public int Character
        {
            get { return character; }
        }
    }
}
