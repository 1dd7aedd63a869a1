using System;
using System.Collections.Generic;
using Tools;

namespace ScriptDotNet
{
  /// <summary>
  /// The parser of the script language, by recursive descent over the tokens of yytokens. It builds
  /// the nodes of parsesyn.cs:
  ///   Prog       : { Function | Statement }
  ///   Function   : function Identifier ( [Identifier {, Identifier}] ) { Statements }
  ///   Statement  : ; | { Statements } | if ( Expression ) Statement [else Statement]
  ///              | while ( Expression ) Statement | for ( [Expression] ; [Expression] ; [Expression] ) Statement
  ///              | break ; | continue ; | return [Expression] ; | var Identifier [= Expression] {, ...} ;
  ///              | Expression ;
  ///   Expression : Member = Expression | binary operators == != over &lt; &gt; over + - over * /,
  ///                all left-associative, over unary - and !, new Identifier ( Arguments ), ( Expression )
  ///                and Member
  ///   Member     : Primary [. Member | [ Expression ] | ( Arguments )]
  ///   Primary    : Identifier | number | string | true | false | null | [ Arguments ]
  /// The ; that ends a statement may be left out before } and at the end of the text. A syntax
  /// error throws.
  /// </summary>
  internal class syntax : Parser
  {
    static readonly string[] keywords = { "if", "else", "while", "for", "break", "continue", "return", "var", "function", "new", "true", "false", "null" };
    static readonly string[][] levels = { new[] { "==", "!=" }, new[] { "<", ">" }, new[] { "+", "-" }, new[] { "*", "/" } };

    public syntax() : base(new tokens(new ErrorHandler(true)))
    {
    }

    protected override SYMBOL Start()
    {
      List<JsProg> elements = new List<JsProg>();
      while (yytoken != null)
        elements.Add(Is("function") ? ParseFunction() : new Element(this, ParseStatement()));
      JsProg prog = new Prog(this);
      for (int i = elements.Count - 1; i >= 0; i--)
        prog = new Prog(this, elements[i], prog);
      return prog;
    }

    JsProg ParseFunction()
    {
      Advance();
      Identifier name = yytoken as Identifier;
      ExpectIdentifier();
      Expect("(");
      ParameterList pl = new ParameterList(this);
      if (!Is(")"))
        do
          pl.parameters.Add(ExpectIdentifier());
        while (Accept(","));
      Expect(")");
      if (!Is("{"))
        throw SyntaxError("'{' expected");
      return new Function(this, name, new ParameterListOpt(this, pl), ParseStatement());
    }

    Statement ParseStatement()
    {
      if (Accept(";"))
        return new Statement(this);
      if (Accept("{"))
      {
        List<Statement> list = new List<Statement>();
        while (!Accept("}"))
        {
          if (yytoken == null)
            throw SyntaxError("'}' expected");
          list.Add(ParseStatement());
        }
        Statements stms = new Statements(this);
        for (int i = list.Count - 1; i >= 0; i--)
          stms = new Statements(this, list[i], stms);
        return new CompoundStatement(this, stms);
      }
      if (Accept("if"))
      {
        Condition cnd = ParseCondition();
        Statement stm1 = ParseStatement();
        Statement stm2 = Accept("else") ? ParseStatement() : null;
        return new IfStatement(this, cnd, stm1, stm2);
      }
      if (Accept("while"))
      {
        Condition cnd = ParseCondition();
        return new WhileStatement(this, cnd, ParseStatement());
      }
      if (Accept("for"))
      {
        Expect("(");
        ExpressionOpt e1 = ParseExpressionOpt(";");
        ExpressionOpt e2 = ParseExpressionOpt(";");
        ExpressionOpt e3 = ParseExpressionOpt(")");
        return new ForStatement(this, e1, e2, e3, ParseStatement());
      }
      Statement s;
      if (Accept("break"))
        s = new BreakStatement(this);
      else if (Accept("continue"))
        s = new ContinueStatement(this);
      else if (Accept("return"))
        s = yytoken == null || Is(";") || Is("}") ? new ReturnStatement(this) : new ReturnStatement(this, ParseExpression());
      else if (Accept("var"))
      {
        // Each declared name is assigned its initial value, null when it has none.
        Variables vars = new Variables(this);
        do
        {
          string id = ExpectIdentifier();
          Expression e = Accept("=") ? ParseExpression() : new ConstExpression(this, null);
          vars.Nodes.Add(new AssignmentExpression(this, new MemberExpression(this, new IdnExpression(this, id)), e));
        }
        while (Accept(","));
        s = new VarStatement(this, vars);
      }
      else
        s = new Statement(this, ParseExpression());
      if (!Accept(";") && yytoken != null && !Is("}"))
        throw SyntaxError("';' expected");
      return s;
    }

    Condition ParseCondition()
    {
      Expect("(");
      Condition cnd = new Condition(this, ParseExpression());
      Expect(")");
      return cnd;
    }

    ExpressionOpt ParseExpressionOpt(string end)
    {
      ExpressionOpt eo = Is(end) ? new ExpressionOpt(this) : new ExpressionOpt(this, ParseExpression());
      Expect(end);
      return eo;
    }

    Expression ParseExpression()
    {
      Expression e = ParseBinary(0);
      if (Is("="))
      {
        // Only the targets ScriptContext.Assign writes to: a name, a dotted member or an indexer.
        if (e.GetType() != typeof(UnaryExpression) || !(e.e1 is ResolvingMemberExpression || e.e1 is ArrayMemberExpression
            || e.e1.GetType() == typeof(MemberExpression) && e.e1.e1 is IdnExpression))
          throw SyntaxError("invalid assignment target");
        Advance();
        return new AssignmentExpression(this, (MemberExpression)e.e1, ParseExpression());
      }
      return e;
    }

    Expression ParseBinary(int level)
    {
      if (level == levels.Length)
        return ParseUnary();
      Expression e = ParseBinary(level + 1);
      string op;
      while ((op = Array.Find(levels[level], Is)) != null)
      {
        Advance();
        e = new Expression(this, e, ParseBinary(level + 1), op);
      }
      return e;
    }

    Expression ParseUnary()
    {
      if (Accept("-"))
        return new UnaryMinus(this, AsUnary(ParseUnary()));
      if (Accept("!"))
        return new UnaryNot(this, AsUnary(ParseUnary()));
      if (Accept("new"))
      {
        string tn = ExpectIdentifier();
        Expect("(");
        return new NewExpression(this, tn, ParseArguments(")"));
      }
      if (Accept("("))
      {
        Expression e = ParseExpression();
        Expect(")");
        return new Expression(this, e);
      }
      return new UnaryExpression(this, ParseMember());
    }

    /// <summary>
    /// UnaryMinus and UnaryNot take the inner node of their operand, so any other operand, a nested
    /// unary operator included, is wrapped once.
    /// </summary>
    UnaryExpression AsUnary(Expression e)
    {
      if (e.GetType() == typeof(UnaryExpression))
        return (UnaryExpression)e;
      UnaryExpression ue = new UnaryExpression(this);
      ue.e1 = e;
      return ue;
    }

    MemberExpression ParseMember()
    {
      PrimaryExpression pe = ParsePrimary();
      if (Accept("."))
      {
        if (!(yytoken is Identifier))
          throw SyntaxError("member name expected");
        return new ResolvingMemberExpression(this, pe, ParseMember());
      }
      if (Accept("["))
      {
        Expression e = ParseExpression();
        Expect("]");
        return new ArrayMemberExpression(this, pe, e);
      }
      if (Is("("))
      {
        if (!(pe is IdnExpression))
          throw SyntaxError("function name expected");
        Advance();
        return new FunctionCall(this, pe, ParseArguments(")"));
      }
      return new MemberExpression(this, pe);
    }

    PrimaryExpression ParsePrimary()
    {
      TOKEN t = yytoken;
      if (t is FloatingPointLiteral || t is StringLiteral)
      {
        Advance();
        return new ConstExpression(this, t is StringLiteral ? t.yytext : t.yylval);
      }
      if (Accept("true"))
        return new ConstExpression(this, true);
      if (Accept("false"))
        return new ConstExpression(this, false);
      if (Accept("null"))
        return new ConstExpression(this, null);
      if (Accept("["))
        return new ConstArrayExpression(this, ParseArguments("]"));
      if (t is Identifier && Array.IndexOf(keywords, t.yytext) < 0)
      {
        Advance();
        return new IdnExpression(this, t.yytext);
      }
      throw SyntaxError(t == null ? "unexpected end of the script" : "expression expected");
    }

    ArgumentListOpt ParseArguments(string close)
    {
      ArgumentList al = new ArgumentList(this);
      if (!Is(close))
        do
          al.Nodes.Add(ParseExpression());
        while (Accept(","));
      Expect(close);
      return new ArgumentListOpt(this, al);
    }

    /// <summary>
    /// Whether the lookahead is this keyword, operator or punctuation; literals never are.
    /// </summary>
    bool Is(string text)
    {
      return yytoken != null && !(yytoken is StringLiteral) && !(yytoken is FloatingPointLiteral) && yytoken.yytext == text;
    }

    bool Accept(string text)
    {
      if (!Is(text))
        return false;
      Advance();
      return true;
    }

    void Expect(string text)
    {
      if (!Accept(text))
        throw SyntaxError("'" + text + "' expected");
    }

    string ExpectIdentifier()
    {
      TOKEN t = yytoken;
      if (!(t is Identifier) || Array.IndexOf(keywords, t.yytext) >= 0)
        throw SyntaxError("identifier expected");
      Advance();
      return t.yytext;
    }
  }
}
