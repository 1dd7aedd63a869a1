// Stands in for Tools.YyLexer of the Tools lexer/parser runtime: holds the token rules of one language
// (a pattern and the factory that makes its token; no factory means the text is skipped).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Tools
{
    public abstract class YyLexer
    {
        public ErrorHandler erh;
        internal List<KeyValuePair<Regex, Func<Lexer, object>>> rules = new List<KeyValuePair<Regex, Func<Lexer, object>>>();

        public YyLexer(ErrorHandler eh)
        {
            erh = eh;
        }

        protected void Rule(string pattern, Func<Lexer, object> factory)
        {
            rules.Add(new KeyValuePair<Regex, Func<Lexer, object>>(new Regex(@"\G(?:" + pattern + ")"), factory));
        }

        public abstract TOKEN OldAction(Lexer yym, ref string yytext, int action, ref bool reject);
    }
}
