// Stands in for Tools.Parser of the Tools lexer/parser runtime: feeds the tokens of a text to the grammar of
// the derived parser and reports syntax errors through the lexer's error handler.
using System;

namespace Tools
{
    public abstract class Parser
    {
        public Lexer m_lexer;
        /// <summary>
        /// The lookahead token; null at the end of the text.
        /// </summary>
        protected TOKEN yytoken;

        public Parser(Lexer lexer)
        {
            m_lexer = lexer;
        }

        /// <summary>
        /// Parses the whole text and returns the tree of the start rule. After a syntax error that
        /// the error handler does not throw, the result is null.
        /// </summary>
        public object Parse(string buf)
        {
            m_lexer.Start(buf);
            try
            {
                Advance();
                return Start();
            }
            catch (AbortException)
            {
                return null;
            }
        }

        protected abstract SYMBOL Start();

        protected void Advance()
        {
            yytoken = m_lexer.Next();
        }

        /// <summary>
        /// Reports a syntax error at the lookahead token; the caller throws the result to end the parse.
        /// </summary>
        protected Exception SyntaxError(string message)
        {
            string where = yytoken == null ? "at the end of the text" : "at " + m_lexer.Where(yytoken.pos) + " near '" + yytoken.yytext + "'";
            m_lexer.tokens.erh.Error("Syntax error " + where + ": " + message);
            return new AbortException();
        }

        class AbortException : Exception
        {
        }
    }
}
