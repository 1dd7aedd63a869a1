// Stands in for Tools.TOKEN of the Tools lexer/parser runtime: a token takes the text the lexer has just matched.
namespace Tools
{
    public class TOKEN : SYMBOL
    {
        public string yytext;
        /// <summary>
        /// Offset of the token in the parsed text.
        /// </summary>
        public int pos;

        public TOKEN(Lexer yyl) : base(null)
        {
            yytext = yyl.yytext;
            pos = yyl.yypos;
        }

        public override string yyname { get { return "TOKEN"; } }
    }
}
