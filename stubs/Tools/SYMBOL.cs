// Stands in for Tools.SYMBOL of the Tools lexer/parser runtime: the base of every token and tree node.
namespace Tools
{
    public class SYMBOL
    {
        public object yylval;

        public SYMBOL(Parser yyp)
        {
        }

        public virtual string yyname { get { return "SYMBOL"; } }
        public virtual int yynum { get { return 0; } }
    }
}
