using System;

namespace ScriptDotNet
{
  /// <summary>
  /// Carries a break, continue or return statement out to the loop or the script that it ends.
  /// </summary>
  internal class JumpException : Exception
  {
    public Statement Jump;
    public JumpException(Statement jump) : base("Semantic: " + jump.yyname + " outside of a loop")
    {
      Jump = jump;
    }
  }
}
