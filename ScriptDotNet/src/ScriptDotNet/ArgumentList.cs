using Tools;

namespace ScriptDotNet
{
  /// <summary>
  /// The argument expressions of a call, a new or an array literal, in source order.
  /// </summary>
  internal class ArgumentList : JsProg
  {
    public ArgumentList(Parser yyp) : base(yyp) { }
    public override string yyname { get { return "ArgumentList"; } }
    public override int yynum { get { return 53; } }
  }
}
