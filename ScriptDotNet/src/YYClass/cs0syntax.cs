/*
 * Parser subclass whose constructors pair a symbol table, by default a new yycs0syntax, with new
 * cs0tokens, optionally given an error handler.
 */
using Tools;
namespace YYClass
{
internal class cs0syntax:Parser
    {
	public string Out;
	public string Cls;
	public string Par;
	public string Ctx;
	public bool defconseen=false;

 	public cs0syntax() : base(new yycs0syntax(),new cs0tokens())
	{
	}

 	public cs0syntax(YyParser syms) : base(syms,new cs0tokens())
	{
	}

 	public cs0syntax(YyParser syms, ErrorHandler erh) : base(syms,new cs0tokens(erh))
	{
	}

    }
}
