// Stand-in for ActiproSoftware.Text.Parsing.IParseError (Actipro SyntaxEditor): a parse error and where it is.
namespace ActiproSoftware.Text.Parsing
{
    public interface IParseError
    {
        TextPositionRange PositionRange { get; }
    }
}
