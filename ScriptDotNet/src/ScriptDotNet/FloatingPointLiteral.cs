/*
 * Defines token classes that derive, directly or through FloatingPointLiteral, from TOKEN, and
 * report a fixed token name and number via their yyname and yynum overrides. The lexer builds each
 * one by passing itself to the base constructor. Only two do work when constructed:
 * FloatingPointLiteral_1 turns its text into a double held in yylval, and StringLiteral trims its
 * own text.
 */
using System;
using System.Globalization;
using Tools;

namespace ScriptDotNet
{
	
	internal class FloatingPointLiteral:TOKEN
	{
		public override string yyname{get{return "FloatingPointLiteral";}}
		public override int yynum{get{return 3;}}

		public FloatingPointLiteral(Lexer yyl):base(yyl)
		{
		}
	}

	/// <summary>
	/// Declares no overrides, so it reports the same yyname and yynum as FloatingPointLiteral and
	/// reaches the parser as that token kind, carrying a parsed value.
	/// </summary>
	internal class FloatingPointLiteral_1:FloatingPointLiteral
	{
		public FloatingPointLiteral_1(Lexer yym):base(yym) 
		{

// The invariant culture makes a dot the decimal separator whatever the thread culture, so "3.5"
// yields 3.5 even where a comma is usual; text that is not a valid number makes Double.Parse throw
// out of this constructor.
yylval=Double.Parse(yytext, CultureInfo.InvariantCulture);
		}
	}
	internal class StringLiteral:TOKEN
	{
		public override string yyname{get{return "StringLiteral";}}
		public override int yynum{get{return 5;}}

		public StringLiteral(Lexer yyl):base(yyl)
		{
// Drops the first and last characters, the delimiters, so text of "abc" with its quotes becomes
// abc; text shorter than two characters makes Substring throw.
yytext=yytext.Substring(1,yytext.Length-2);
		}
	}
	internal class Equal:TOKEN
	{
		public override string yyname{get{return "Equal";}}
		public override int yynum{get{return 6;}}

		public Equal(Lexer yyl):base(yyl)
		{
		}
	}
	internal class NotEqual:TOKEN
	{
		public override string yyname{get{return "NotEqual";}}
		public override int yynum{get{return 7;}}

		public NotEqual(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Less:TOKEN
	{
		public override string yyname{get{return "Less";}}
		public override int yynum{get{return 8;}}

		public Less(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Greater:TOKEN
	{
		public override string yyname{get{return "Greater";}}
		public override int yynum{get{return 9;}}

		public Greater(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Not:TOKEN
	{
		public override string yyname{get{return "Not";}}
		public override int yynum{get{return 10;}}

		public Not(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Assignment:TOKEN
	{
		public override string yyname{get{return "Assignment";}}
		public override int yynum{get{return 11;}}

		public Assignment(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Minus:TOKEN
	{
		public override string yyname{get{return "Minus";}}
		public override int yynum{get{return 12;}}

		public Minus(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Plus:TOKEN
	{
		public override string yyname{get{return "Plus";}}
		public override int yynum{get{return 13;}}

		public Plus(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Multiply:TOKEN
	{
		public override string yyname{get{return "Multiply";}}
		public override int yynum{get{return 14;}}

		public Multiply(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Divide:TOKEN
	{
		public override string yyname{get{return "Divide";}}
		public override int yynum{get{return 15;}}

		public Divide(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Operation:TOKEN
	{
		public override string yyname{get{return "Operation";}}
		public override int yynum{get{return 16;}}

		public Operation(Lexer yyl):base(yyl)
		{
		}
	}
	internal class Identifier:TOKEN
	{
		public override string yyname{get{return "Identifier";}}
		public override int yynum{get{return 17;}}

		public Identifier(Lexer yyl):base(yyl)
		{
		}
	}
	internal class empty:TOKEN
	{
		public override string yyname{get{return "empty";}}
		public override int yynum{get{return 18;}}

		public empty(Lexer yyl):base(yyl)
		{
		}
	}
}
