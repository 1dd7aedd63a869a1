using Tools;

namespace ScriptDotNet
{
  internal partial class yytokens
  {
    /// <summary>
    /// The token rules of the script language. At each place the longest match wins, the first
    /// rule on equal length; white space and comments make no token. Keywords come as Identifier
    /// and the punctuation ( ) { } [ ] ; , . as Operation.
    /// </summary>
    public yytokens(ErrorHandler eh) : base(eh)
    {
      Rule(@"\s+", null);
      Rule(@"//[^\n]*", null);
      Rule(@"/\*(?s:.*?)\*/", null);
      Rule(@"[0-9]+(\.[0-9]+)?", FloatingPointLiteral_1_factory);
      Rule("\"[^\"]*\"|'[^']*'", StringLiteral_factory);
      Rule("==", Equal_factory);
      Rule("!=", NotEqual_factory);
      Rule("<", Less_factory);
      Rule(">", Greater_factory);
      Rule("!", Not_factory);
      Rule("=", Assignment_factory);
      Rule("-", Minus_factory);
      Rule(@"\+", Plus_factory);
      Rule(@"\*", Multiply_factory);
      Rule("/", Divide_factory);
      Rule(@"[\p{L}_][\p{L}\p{Nd}_]*", Identifier_factory);
      Rule(@"[(){}\[\];,.]", Operation_factory);
    }
  }
}
