// Stands in for Tools.Lexer of the Tools lexer/parser runtime: cuts a text into tokens by the rules of its YyLexer,
// taking the longest match at each place (the first rule on equal length).
using System;
using System.Text.RegularExpressions;

namespace Tools
{
    public class Lexer
    {
        public YyLexer tokens;
        public string yytext;
        public int yypos;
        string buf;
        int pos;

        public Lexer(YyLexer tks)
        {
            tokens = tks;
        }

        public void Start(string buf)
        {
            this.buf = buf;
            pos = 0;
        }

        /// <summary>
        /// The next token, or null at the end of the text. Text that no rule matches is an error;
        /// when the error handler does not throw, that character is skipped.
        /// </summary>
        public TOKEN Next()
        {
            while (pos < buf.Length)
            {
                int len = 0;
                Func<Lexer, object> factory = null;
                foreach (var rule in tokens.rules)
                {
                    Match m = rule.Key.Match(buf, pos);
                    if (m.Success && m.Length > len)
                    {
                        len = m.Length;
                        factory = rule.Value;
                    }
                }
                if (len == 0)
                {
                    tokens.erh.Error("Lexical error at " + Where(pos) + ": unexpected '" + buf[pos] + "'");
                    pos++;
                    continue;
                }
                yytext = buf.Substring(pos, len);
                yypos = pos;
                pos += len;
                if (factory != null)
                    return (TOKEN)factory(this);
            }
            return null;
        }

        public string Where(int offset)
        {
            int line = 1, column = 1;
            for (int i = 0; i < offset && i < buf.Length; i++)
            {
                if (buf[i] == '\n')
                {
                    line++;
                    column = 1;
                }
                else
                    column++;
            }
            return "line " + line + ", column " + column;
        }
    }
}
