/*
 * Runs a small scripting language by walking a syntax tree: token factories and a lexer wrapper
 * supply tokens, and a parser builds a tree of JsProg nodes through the constructors below.
 * Statements run through Execute, which by default runs child Nodes in order, while expressions
 * return values from evaluate; both share one ScriptContext holding variables, registered type
 * names and the owning script. A name resolves against the context's variable table first and
 * otherwise through the script's NeedValue event. Dotted member access, indexing, method calls and
 * object creation all use reflection, reading fields before properties. Break, continue and return
 * unwind as JumpException, which the loop helper RunBody sorts by the statement that threw it.
 */
using Tools;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace ScriptDotNet
{
  internal partial class yytokens : YyLexer 
  {
    /// <summary>
    /// Each *_factory method wraps one token constructor behind the same signature, Tools.Lexer in
    /// and object out; the token's own constructor does the work with the lexer it is given.
    /// </summary>
    public static object FloatingPointLiteral_1_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.FloatingPointLiteral_1(yyl);
    }
    public static object Equal_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Equal(yyl);
    }
    public static object Assignment_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Assignment(yyl);
    }
    public static object Operation_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Operation(yyl);
    }
    public static object FloatingPointLiteral_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.FloatingPointLiteral(yyl);
    }
    public static object Multiply_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Multiply(yyl);
    }
    public static object Minus_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Minus(yyl);
    }
    public static object Less_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Less(yyl);
    }
    public static object NotEqual_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.NotEqual(yyl);
    }
    public static object Divide_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Divide(yyl);
    }
    public static object StringLiteral_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.StringLiteral(yyl);
    }
    public static object empty_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.empty(yyl);
    }
    public static object Identifier_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Identifier(yyl);
    }
    public static object Greater_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Greater(yyl);
    }
    public static object Not_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Not(yyl);
    }
    public static object Plus_factory(Tools.Lexer yyl)
    {
      return new ScriptDotNet.Plus(yyl);
    }
    /// <summary>
    /// Returns null for every action code and leaves yytext and reject untouched, so this override
    /// produces no token by itself.
    /// </summary>
    public override TOKEN OldAction(Lexer yym, ref string yytext, int action, ref bool reject)
    {
      return null;
    }
  }
  /// <summary>
  /// Each constructor hands the base Lexer a yytokens table: one built with a new ErrorHandler, one
  /// built with the handler supplied, or one passed in ready-made.
  /// </summary>
  internal class tokens : Lexer
  {
    public tokens():base(new yytokens(new ErrorHandler(false)))
    {
    }
      public tokens(ErrorHandler eh):base(new yytokens(eh))
      {
      }
      public tokens(YyLexer tks):base(tks) {}
  }
  
  

  /// <summary>
  /// Thrown for script-level semantic errors, such as an if, while or for condition that does not
  /// yield a bool; it carries only the message.
  /// </summary>
  internal class SCRException : Exception
  {
    public SCRException(string Message) : base(Message) { }
  }

  /// <summary>
  /// Runtime state shared by every node during one run; the tree itself holds no variables, so all
  /// reads and writes of script names go through this object.
  /// </summary>
  internal class ScriptContext
  {
    /// <summary>
    /// Script and host variables by name; the default string comparer makes names case-sensitive,
    /// so "x" and "X" are different entries.
    /// </summary>
    public Dictionary<string, object> var_table;
    /// <summary>
    /// Names usable after new in a script; NewExpression reads it with the indexer, so a name never
    /// passed to AddType throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, Type> type_table;
    /// <summary>
    /// Passed as the sender of each NeedValue event raised by Lookup.
    /// </summary>
    public object ExecuteSender;
    /// <summary>
    /// Must be set before any unknown name is looked up, because Lookup calls OnNeedValue on it
    /// without a null check.
    /// </summary>
    internal Script script;

    public ScriptContext()
    {
      var_table = new Dictionary<string,object>();
      type_table = new Dictionary<string, Type>();
    }

    /// <summary>
    /// Returns a stored variable when present; otherwise asks the script's NeedValue handlers and
    /// returns whatever they leave in args.Value. The answer is not stored in var_table, so each
    /// later lookup of the same unknown name raises the event again.
    /// </summary>
    public object Lookup(string id)
    {
      if (var_table.ContainsKey(id))
        return var_table[id];
      else
      {
        Script.NeedValue_EventArgs args = new Script.NeedValue_EventArgs(ExecuteSender, id);
        script.OnNeedValue(args);
        return args.Value;
      }
    }

    /// <summary>
    /// Picks the store from the target's shape. A plain identifier such as x writes var_table
    /// directly; a dotted path or an indexed target is handed to that node's SetValue with null
    /// type and source so it starts from the root variable. Any other target shape matches no
    /// branch and the value is dropped.
    /// </summary>
    public void Assign(MemberExpression me, object value)
    {
      if (me.e1 is IdnExpression)
      {
        string id = ((IdnExpression)me.e1).IdName;
        // Overwrites an existing entry or adds a new one; either way the name maps to the latest
        // value.
        if (var_table.ContainsKey(id))
        {
          var_table[id] = value;
        }
        else
          var_table.Add(id, value);
      }
      else if (me is ResolvingMemberExpression)
      {
        ((ResolvingMemberExpression)me).SetValue(this, null, null, value);
      }
      else if (me is ArrayMemberExpression)
      {
        ((ArrayMemberExpression)me).SetValue(this, null, value);
      }
    }

    /// <summary>
    /// Lets the host expose an object to scripts; it shares var_table with script assignments, so a
    /// script statement x = 1 replaces an object added as "x", and the reverse.
    /// </summary>
    public void AddObject(string name, object value)
    {
      if (var_table.ContainsKey(name))
      {
        var_table[name] = value;
      }
      else
        var_table.Add(name, value);
    }

    /// <summary>
    /// Removes every variable, including ones the script created; registered types are kept.
    /// </summary>
    public void ClearObjects()
    {
      var_table.Clear();
    }

    public void ClearTypes()
    {
      type_table.Clear();
    }

    /// <summary>
    /// Registers a name that scripts can use with new; a second call with the same name replaces
    /// the earlier type.
    /// </summary>
    public void AddType(string name, Type value)
    {
      if (type_table.ContainsKey(name))
      {
        type_table[name] = value;
      }
      else
        type_table.Add(name, value);

    }
  }

  /// <summary>
  /// Base tree node: Nodes holds the children in source order, and each subclass overrides yyname
  /// and yynum with its own values. The constructors take zero, one or two children.
  /// </summary>
  internal class JsProg : SYMBOL
  {
    public List<JsProg> Nodes;
    public JsProg(Parser yyp) : base(yyp) 
    {
      Nodes = new List<JsProg>();
    }
    public JsProg(Parser yyp, JsProg p) : base(yyp) 
    {
      Nodes = new List<JsProg>();
      Nodes.Add(p); 
    }
    public JsProg(Parser yyp, JsProg p1, JsProg p2) : base(yyp) 
    {
      Nodes = new List<JsProg>();
      Nodes.Add(p1); 
      Nodes.Add(p2); 
    }
    /// <summary>
    /// Default execution runs the child nodes in order. Break, Continue and Return end it with a
    /// JumpException that the enclosing loop or Script.Execute catches.
    /// </summary>
    public virtual void Execute(ScriptContext Context)
    {
      foreach (JsProg p in Nodes)
        p.Execute(Context);
    }

    public override string yyname { get { return "JsProg"; } }
    public override int yynum { get { return 19; } }
  }
  

  internal class Prog : JsProg
  {
    /// <summary>
    /// Flattens a right-nested chain into one list: element first, then every child of prog. For
    /// example Prog(a, Prog(b, Prog(c, empty))) gives [c], then [b, c], then [a, b, c]. prog must
    /// not be null.
    /// </summary>
    public Prog(Parser yyp, JsProg element, JsProg prog)
      : base(yyp)
    {
      Nodes.Add(element);
      Nodes.AddRange(prog.Nodes);
    }
    public override string yyname { get { return "Prog"; } }
    public override int yynum { get { return 20; } }
    public Prog(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Holds a single statement or function as its only child, so executing it runs that child.
  /// </summary>
  internal class Element : JsProg
  {
    public Element(Parser yyp, JsProg stm) : base(yyp, stm) { }
    public override string yyname { get { return "Element"; } }
    public override int yynum { get { return 21; } }
    public Element(Parser yyp) : base(yyp) { }
  }

  internal class Function : Element
  {
    public string Name;
    public Function(Parser yyp, Identifier name, JsProg parameters, JsProg body) : base(yyp) 
    {
      // Name is the raw token text of the identifier.
      Name = name.yytext;
      // A function's parameters and body are stored as child nodes; Execute is overridden so that
      // executing the definition itself does not run them.
      Nodes.Add(parameters);
      Nodes.Add(body);
    }
    public override void Execute(ScriptContext Context)
    {
    }
    public override string yyname { get { return "Function"; } }
    public override int yynum { get { return 22; } }
    public Function(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Base for statements; its child nodes run through the default JsProg.Execute, and loops share
  /// RunBody to interpret jumps.
  /// </summary>
  internal class Statement : JsProg
  {
    public Statement(Parser yyp, JsProg stm) : base(yyp, stm) { }
    public override string yyname { get { return "Statement"; } }
    public override int yynum { get { return 23; } }
    public Statement(Parser yyp) : base(yyp) { }
    /// <summary>
    /// Runs a loop body once; false when the body breaks out of the loop. A return goes on up.
    /// </summary>
    protected static bool RunBody(Statement stm, ScriptContext Context)
    {
      try
      {
        stm.Execute(Context);
      }
      catch (JumpException je)
      {
        // A bare throw rethrows the same exception with its stack trace, so the handler above sees
        // the original ReturnStatement.
        if (je.Jump is ReturnStatement)
          throw;
        // Continue, or any other jump that is neither break nor return, counts as a finished
        // iteration, so the loop goes on to its next condition check.
        return !(je.Jump is BreakStatement);
      }
      return true;
    }
  }
 
  /// <summary>
  /// cnd is the test, stm1 the then-branch and stm2 the else-branch, which is null when there is no
  /// else.
  /// </summary>
  internal class IfStatement : Statement
  {
    public Condition cnd;
    public Statement stm1, stm2;
    /// <summary>
    /// The third argument becomes the then-branch stm1 and the fourth, whose parameter is named
    /// stm1, becomes the else-branch stm2.
    /// </summary>
    public IfStatement(Parser yyp, JsProg condition, JsProg stm, JsProg stm1) : base(yyp) 
    {
      cnd = (Condition)condition;
      this.stm1 = (Statement)stm; 
      // Casting a null argument yields null, which is how an if without else ends up with stm2 ==
      // null.
      this.stm2 = (Statement)stm1; 
    }
    public override void Execute(ScriptContext Context)
    {
      object cond = cnd.evaluate(Context);
      // Only a boxed bool passes; null, an int 1 or a string all throw, so there is no truthiness.
      if (!(cond is bool))
        throw new SCRException("Semantic: Boolean expression in If statement");
      bool c = (bool)cond;
      // Jumps thrown in either branch are not caught here, so a break inside an if reaches the
      // RunBody of the enclosing loop.
      if (c)
        stm1.Execute(Context);
      else
      {
        if (stm2 != null)
          stm2.Execute(Context);
      }
    }
    public override string yyname { get { return "IfStatement"; } }
    public override int yynum { get { return 24; } }
    public IfStatement(Parser yyp) : base(yyp) { }
  }
  
  /// <summary>
  /// cnd is tested before every pass and stm is the loop body.
  /// </summary>
  internal class WhileStatement : Statement
  {
    Condition cnd;
    Statement stm;
    public WhileStatement(Parser yyp, JsProg condition, JsProg block) : base(yyp) 
    {
      cnd = (Condition)condition;
      stm = (Statement)block; 
    }
    /// <summary>
    /// Called before each pass, including the first, so a condition that is false at the start runs
    /// the body zero times.
    /// </summary>
    private bool cond(ScriptContext Context)
    {
      object c = cnd.evaluate(Context);
      if (!(c is bool))
        throw new SCRException("Semantic: Boolean expression in If statement");
      return (bool)c;
    }
    public override void Execute(ScriptContext Context)
    {
      // A break makes RunBody return false and ends the loop; a continue returns true and goes
      // straight back to the condition.
      while (cond(Context))
        if (!RunBody(stm, Context))
          break;
    }
    public override string yyname { get { return "WhileStatement"; } }
    public override int yynum { get { return 25; } }
    public WhileStatement(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// e1 is the initializer, e2 the condition and e3 the step; each is an ExpressionOpt whose inner
  /// e is null for an empty clause.
  /// </summary>
  internal class ForStatement : Statement
  {
    ExpressionOpt e1, e2, e3;
    Statement stm;
    public ForStatement(Parser yyp, JsProg e1, JsProg e2, JsProg e3, JsProg block) : base(yyp) 
    {
      this.e1 = (ExpressionOpt)e1;
      this.e2 = (ExpressionOpt)e2;
      this.e3 = (ExpressionOpt)e3;
      stm = (Statement)block;
    }
    private void init(ScriptContext Context)
    {
      // Each clause may be absent; a missing condition means the loop runs until the body breaks or throws.
      if (e1 != null && e1.e != null)
        e1.e.evaluate(Context);
    }
    private bool cond(ScriptContext Context)
    {
      if (e2 == null || e2.e == null)
        return true;
      object c = e2.e.evaluate(Context);
      if (!(c is bool))
        throw new SCRException("Semantic: Boolean expression in For statement");
      return (bool)c;
    }
    /// <summary>
    /// Runs after every body pass that did not break, including a pass ended by continue.
    /// </summary>
    private void next(ScriptContext Context)
    {
      if (e3 != null && e3.e != null)
        e3.e.evaluate(Context);
    }
    public override void Execute(ScriptContext Context)
    {
      init(Context);
      // The order is init once, then condition, body, step, condition and so on. For i = 0; i < 2;
      // i = i + 1 that is init, test, body, step to 1, test, body, step to 2, and a final false
      // test: two passes. A break leaves without running the step.
      for (; cond(Context); next(Context))
        if (!RunBody(stm, Context))
          break;
    }
    public override string yyname { get { return "ForStatement"; } }
    public override int yynum { get { return 26; } }
    public ForStatement(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Throws a JumpException carrying this node; RunBody tells jump kinds apart by the node's type.
  /// </summary>
  internal class BreakStatement : Statement
  {
    public BreakStatement(Parser yyp) : base(yyp) { }
    public override void Execute(ScriptContext Context)
    {
      throw new JumpException(this);
    }
    public override string yyname { get { return "BreakStatement"; } }
    public override int yynum { get { return 27; } }
  }

  /// <summary>
  /// Unwinds the rest of the current loop body the same way; RunBody treats it as a completed pass.
  /// </summary>
  internal class ContinueStatement : Statement
  {
    public ContinueStatement(Parser yyp) : base(yyp) { }
    public override void Execute(ScriptContext Context)
    {
      throw new JumpException(this);
    }
    public override string yyname { get { return "ContinueStatement"; } }
    public override int yynum { get { return 28; } }
  }

  /// <summary>
  /// Holds the returned expression, if any, as its single child.
  /// </summary>
  internal class ReturnStatement : Statement
  {
    public ReturnStatement(Parser yyp, JsProg expr) : base(yyp, expr) { }
    public override void Execute(ScriptContext Context)
    {
      // Evaluates the returned expression for its side effects; the value is discarded and only
      // this node travels in the JumpException.
      base.Execute(Context);
      throw new JumpException(this);
    }
    public override string yyname { get { return "ReturnStatement"; } }
    public override int yynum { get { return 29; } }
    public ReturnStatement(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Runs its Variables child through the default JsProg.Execute.
  /// </summary>
  internal class VarStatement : Statement
  {
    public VarStatement(Parser yyp, Variables vars) : base(yyp, vars) { }
    public override string yyname { get { return "VarStatement"; } }
    public override int yynum { get { return 30; } }
    public VarStatement(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Wraps a statement list as one statement; running it runs the list in order, and jumps pass
  /// through untouched to the enclosing loop.
  /// </summary>
  internal class CompoundStatement : Statement
  {
    public CompoundStatement(Parser yyp, Statements stms)
      : base(yyp)
    {
      Nodes.Add(stms);
    }
    public override string yyname { get { return "CompoundStatement"; } }
    public override int yynum { get { return 31; } }
    public CompoundStatement(Parser yyp) : base(yyp) { }
  }

  internal class Statements : JsProg
  {
    public Statements(Parser yyp, Statement stm) : base(yyp, stm) { }
    /// <summary>
    /// Flattens like Prog: stm first, then every child of stms, so a nested chain becomes one list.
    /// </summary>
    public Statements(Parser yyp, Statement stm, Statements stms) : base(yyp, stm) { Nodes.AddRange(stms.Nodes); }
    public override string yyname { get { return "Statements"; } }
    public override int yynum { get { return 32; } }
    public Statements(Parser yyp) : base(yyp) { }
  }

  internal class Variables : JsProg
  {
    public override string yyname { get { return "Variables"; } }
    public override int yynum { get { return 33; } }
    public Variables(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Copies the names of the list it wraps; the no-argument constructor gives an empty list for a
  /// parameterless function.
  /// </summary>
  internal class ParameterListOpt : ParameterList
  {
    public ParameterListOpt(Parser yyp, ParameterList pl) : base(yyp, pl) { }
    public override string yyname { get { return "ParameterListOpt"; } }
    public override int yynum { get { return 34; } }
    public ParameterListOpt(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Names are kept in parameters rather than in Nodes, so executing this node does nothing.
  /// </summary>
  internal class ParameterList : JsProg
  {
    public List<string> parameters;
    public ParameterList(Parser yyp) : base(yyp) { parameters = new List<string>(); }
    public ParameterList(Parser yyp, string id) : base(yyp) { parameters = new List<string>(); parameters.Add(id); }
    /// <summary>
    /// Prepends id to the names already collected, for example "a" with [b, c] gives [a, b, c].
    /// </summary>
    public ParameterList(Parser yyp, string id, ParameterList p) : base(yyp) 
    {
      parameters = new List<string>();
      parameters.Add(id);
      parameters.AddRange(p.parameters);
    }
    public ParameterList(Parser yyp, ParameterList p) : base(yyp) 
    {
      parameters = new List<string>();
      parameters.AddRange(p.parameters); 
    }

    public override string yyname { get { return "ParameterList"; } }
    public override int yynum { get { return 35; } }
  }

  /// <summary>
  /// e is null when the clause is empty, which ForStatement checks before evaluating.
  /// </summary>
  internal class ExpressionOpt : JsProg
  {
    public Expression e;
    public ExpressionOpt(Parser yyp, Expression e) : base(yyp)
    {
      this.e = e;  
    }
    public override string yyname { get { return "ExpressionOpt"; } }
    public override int yynum { get { return 36; } }
    public ExpressionOpt(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// A binary node evaluates e1 op e2; the one-operand constructor leaves op null and only wraps
  /// e1.
  /// </summary>
  internal class Expression : JsProg
  {
    public Expression e1;
    public Expression e2;
    string op;
    /// <summary>
    /// ue is cast to Expression, so a non-expression node passed here throws InvalidCastException.
    /// </summary>
    public Expression(Parser yyp, JsProg ue)  :base(yyp) 
    {
      e1 = (Expression)ue;  
    }
    public Expression(Parser yyp, Expression e1, Expression e2, string op)  : base(yyp) 
    {
      this.e1 = e1; 
      this.e2 = e2;
      this.op = op;
    }
    /// <summary>
    /// Used when an expression stands as a statement: the value is thrown away and only side
    /// effects such as assignments or calls remain.
    /// </summary>
    public override void Execute(ScriptContext Context)
    {
      object o = evaluate(Context);
    }
    public virtual object evaluate(ScriptContext Context)
    {
      switch (op)
      {
        // The strict comparisons > and < have their exact semantics in ExpressionEvaluator. Both
        // operands are always evaluated, left first.
        case "+": return ExpressionEvaluator.SUM(e1.evaluate(Context), e2.evaluate(Context));
        case "-": return ExpressionEvaluator.DIF(e1.evaluate(Context), e2.evaluate(Context));
        case "*": return ExpressionEvaluator.MUL(e1.evaluate(Context), e2.evaluate(Context));
        case "/": return ExpressionEvaluator.DIV(e1.evaluate(Context), e2.evaluate(Context));
        case "==": return ExpressionEvaluator.EQ(e1.evaluate(Context), e2.evaluate(Context));
        case "!=": return ExpressionEvaluator.NEQ(e1.evaluate(Context), e2.evaluate(Context));
        case ">": return ExpressionEvaluator.GT(e1.evaluate(Context), e2.evaluate(Context));
        case "<": return ExpressionEvaluator.LT(e1.evaluate(Context), e2.evaluate(Context));
        // A null op from the one-operand constructor matches no case, so a wrapper node passes
        // e1's value through unchanged.
        default: return e1.evaluate(Context);
      }
    }

    public override string yyname { get { return "Expression"; } }
    public override int yynum { get { return 37; } }
    public Expression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// A single-operand node whose value is that of e1.
  /// </summary>
  internal class UnaryExpression : Expression
  {
    public UnaryExpression(Parser yyp, MemberExpression me) : base(yyp) { e1 = me; }
    public override object evaluate(ScriptContext Context)
    {
      return e1.evaluate(Context);
    }
    public override string yyname { get { return "UnaryExpression"; } }
    public override int yynum { get { return 38; } }
    public UnaryExpression(Parser yyp) : base(yyp) { }
  }

  internal class UnaryMinus : UnaryExpression
  {
    /// <summary>
    /// Stores the operand's inner e1, not the UnaryExpression itself, unwrapping one level of
    /// nesting.
    /// </summary>
    public UnaryMinus(Parser yyp, UnaryExpression ue) : base(yyp) { e1 = ue.e1; }
    public override object evaluate(ScriptContext Context)
    {
      object o = e1.evaluate(Context);
      // Only boxed int and double are negated, for example 3 gives -3 and 2.5 gives -2.5; anything
      // else, including null, long or a string, yields null instead of an error.
      if (o is int)
        return -(int)o;
      if (o is double)
        return -(double)o;
      return null;
    }
    public override string yyname { get { return "UnaryMinus"; } }
    public override int yynum { get { return 39; } }
    public UnaryMinus(Parser yyp) : base(yyp) { }
  }

  internal class UnaryNot : UnaryExpression
  {
    public UnaryNot(Parser yyp, UnaryExpression ue) : base(yyp) { e1 = ue.e1; }
    public override object evaluate(ScriptContext Context)
    {
      // A non-bool operand yields null rather than throwing, so if (!5) fails only later, when
      // IfStatement rejects the null as a non-bool condition.
      object o = e1.evaluate(Context);
      if (o is bool)
        return !(bool)o;
      return null;
    }
    public override string yyname { get { return "UnaryNot"; } }
    public override int yynum { get { return 40; } }
    public UnaryNot(Parser yyp) : base(yyp) { }
  }

  internal class MemberExpression : UnaryExpression
  {
    /// <summary>
    /// The base constructor stores pe as e1, so evaluate returns the primary expression's value.
    /// </summary>
    public MemberExpression(Parser yyp, PrimaryExpression pe) : base(yyp, pe) { }
    public override string yyname { get { return "MemberExpression"; } }
    public override int yynum { get { return 41; } }
    public MemberExpression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// e1 is the target and e2 the source of an assignment.
  /// </summary>
  internal class AssignmentExpression : Expression
  {
    public AssignmentExpression(Parser yyp, MemberExpression me, Expression e) : base(yyp) 
    {
      e1 = me;
      e2 = e;
    }
    public override object evaluate(ScriptContext Context)
    {
      // The right side is evaluated before the target is resolved, and its value is returned, so a
      // = b = 3 first stores 3 in b and then passes that 3 to a.
      object val = e2.evaluate(Context);
      Context.Assign((MemberExpression)e1, val);
      return val;
    }
    public override string yyname { get { return "AssignmentExpression"; } }
    public override int yynum { get { return 42; } }
    public AssignmentExpression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// A dotted path such as a.b.c: pe is the first segment and me the rest, which is itself a
  /// ResolvingMemberExpression, a call, an index, or a final identifier.
  /// </summary>
  internal class ResolvingMemberExpression : MemberExpression
  {
    public PrimaryExpression pe;
    public MemberExpression me;
        
    public ResolvingMemberExpression(Parser yyp, PrimaryExpression pe, MemberExpression me) : base(yyp) 
    {
      this.pe = pe;
      this.me = me;
    }

    public string GetBaseName()
    {
      // pe must be an IdnExpression or the cast throws InvalidCastException.
      return ((IdnExpression)pe).IdName;
    }

    /// <summary>
    /// val and src are the type to search and the object owning the current segment; the outer call
    /// passes both as null to start from the root variable. For a.b.c = 5 the outer call reads
    /// member b of a and recurses, and the inner call sets c on that value.
    /// </summary>
    public void SetValue(ScriptContext Context, Type val, object src, object value)
    {
      if (pe is IdnExpression)
      {
        string id = ((IdnExpression)pe).IdName;
        Type t;
        if (val == null)
        {
          // A null root makes GetType throw NullReferenceException; Lookup runs twice here, so an
          // unknown root raises NeedValue twice.
          t = Context.Lookup(GetBaseName()).GetType();
          src = Context.Lookup(GetBaseName());
        }
        else
        {
          t = val;
        }

        if (me is ResolvingMemberExpression)
        {
          Type ftype = null;
          object fval = null;
          // Fields are tried before properties; when neither exists, pi is null and reading
          // PropertyType throws NullReferenceException. ftype is the member's declared type, not
          // the runtime type of its value, and that declared type is what the next segment
          // searches.
          FieldInfo fi = t.GetField(((ResolvingMemberExpression)me).GetBaseName());
          if (fi == null)
          {
            PropertyInfo pi = t.GetProperty(((ResolvingMemberExpression)me).GetBaseName());
            ftype = pi.PropertyType;
            fval = pi.GetValue(src, null);
          }
          else
          {
            ftype = fi.FieldType;
            fval = fi.GetValue(src);
          }
          ((ResolvingMemberExpression)me).SetValue(Context, ftype, fval, value);
        }
        else if (me is ArrayMemberExpression)
        {
          ((ArrayMemberExpression)me).SetValue(Context, src, value);
        }
        else if (me != null)
        {
            //ME is objectmember
            if (me.e1 is IdnExpression)
            {
                // The value is converted to the member's type with Convert.ChangeType, so an int 5
                // stored into a double property becomes 5.0, and a value that cannot be converted
                // makes ChangeType throw.
                string fname = ((IdnExpression)me.e1).IdName;
                FieldInfo fi = t.GetField(fname);
                if (fi == null)
                {
                    PropertyInfo pi = t.GetProperty(fname);
                    pi.SetValue(src, Convert.ChangeType(value, pi.PropertyType), null);
                }
                else
                    fi.SetValue(src, Convert.ChangeType(value, fi.FieldType));
            }
        }

      }
    }

    /// <summary>
    /// Mirrors SetValue segment by segment but reads the final member, and also allows a method
    /// call or an index as the last step.
    /// </summary>
    public object GetValue(ScriptContext Context, Type val, object src)
    {
      if (pe is IdnExpression)
      {
        string id = ((IdnExpression)pe).IdName;
        Type t;
        if (val == null)
        {
          t = Context.Lookup(GetBaseName()).GetType();
          src = Context.Lookup(GetBaseName());
        }
        else
        {
          t = val;
        }

        if (me is ResolvingMemberExpression)
        {
          Type ftype = null;
          object fval = null;
          FieldInfo fi = t.GetField(((ResolvingMemberExpression)me).GetBaseName());
          if (fi == null)
          {
            PropertyInfo pi = t.GetProperty(((ResolvingMemberExpression)me).GetBaseName());
            ftype = pi.PropertyType;
            fval = pi.GetValue(src, null);
          }
          else
          {
            ftype = fi.FieldType;
            fval = fi.GetValue(src);
          }

          return ((ResolvingMemberExpression)me).GetValue(Context, ftype, fval);
        }
        else if (me is FunctionCall)
        {
          // src is the object whose method is called; when the root variable holds a Type, for
          // example typeof(Math) added as "Math", Math.Max(1, 2) calls the static method on that
          // type.
          return ((FunctionCall)me).CallFunction(Context, src);
        }
        else if (me is ArrayMemberExpression)
        {
          return ((ArrayMemberExpression)me).GetValue(Context, src);
        }
        else if (me != null)
        {
          //ME is ObjectMember
          if (me.e1 is IdnExpression)
          {
            // Field first, then property; if neither exists pi is null and GetValue throws
            // NullReferenceException.
            string fname = ((IdnExpression)me.e1).IdName;
            FieldInfo fi = t.GetField(fname);
            if (fi != null)
              return fi.GetValue(src);
            PropertyInfo pi = t.GetProperty(fname);
            return pi.GetValue(src, null);
          }
            
        }

          
      }
      // Reached when pe is not an identifier, or the last segment is neither a call, an index, a
      // path nor an identifier.
      return null;
    }

    /// <summary>
    /// Starts the walk at the context root by passing a null type and source.
    /// </summary>
    public override object evaluate(ScriptContext Context)
    {
      return GetValue(Context, null, null);
    }

    public override string yyname { get { return "ResolvingMemberExpression"; } }
    public override int yynum { get { return 43; } }
    public ResolvingMemberExpression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// An indexed access x[i]: pe yields the collection and e the index.
  /// </summary>
  internal class ArrayMemberExpression : MemberExpression
  {
    PrimaryExpression pe;
    Expression e;
    public ArrayMemberExpression(Parser yyp, PrimaryExpression pe, Expression e) : base(yyp) 
    {
      this.pe = pe; this.e = e;
    }
    public override object evaluate(ScriptContext Context)
    {
      object o = pe.evaluate(Context);
      Type t = o.GetType();
      // Tries a method named Get first and then get_Item, the name C# gives an indexer's getter.
      // Looking up by name alone throws AmbiguousMatchException when the type has several
      // overloads of that name.
      MethodInfo mi = t.GetMethod("Get");
      if (mi == null)
        mi = t.GetMethod("get_Item");
      // The index is converted to the accessor's first parameter type; Convert.ChangeType to int
      // rounds to even, so an index of 2.5 becomes 2 and 3.5 becomes 4.
      return mi.Invoke(o, new object[] { Convert.ChangeType(e.evaluate(Context), mi.GetParameters()[0].ParameterType) });
    }

    /// <summary>
    /// With a null src this behaves like evaluate; otherwise pe names a field or property on src
    /// that holds the collection.
    /// </summary>
    public object GetValue(ScriptContext Context, object src)
    {
      object o = null;
      if (src == null)
        o = pe.evaluate(Context);
      else
      {
        string id = ((IdnExpression)pe).IdName;
        FieldInfo fi = src.GetType().GetField(id);
        if (fi == null)
        {
          PropertyInfo pi = src.GetType().GetProperty(id);
          o = pi.GetValue(src, null);
        }
        else
        {
          o = fi.GetValue(src);
        }
      }

      Type t = o.GetType();
      MethodInfo mi = t.GetMethod("Get");
      if (mi == null)
        mi = t.GetMethod("get_Item");
      return mi.Invoke(o, new object[] { Convert.ChangeType(e.evaluate(Context), mi.GetParameters()[0].ParameterType) });
    }

    /// <summary>
    /// Finds the collection the same way as GetValue, then writes through a Set method or the
    /// indexer setter set_Item, converting the index and the value to that method's two parameter
    /// types.
    /// </summary>
    public void SetValue(ScriptContext Context, object src, object value)
    {
      
      object o = null;
      if (src == null)
        o = pe.evaluate(Context);
      else
      {
        Type t = src.GetType();
        string id = ((IdnExpression)pe).IdName;
        FieldInfo fi = t.GetField(id);
        if (fi != null)
          o = fi.GetValue(src);
        else
        {
          PropertyInfo pi = t.GetProperty(id);
          o = pi.GetValue(src, null);
        }
      }

      Type t1 = o.GetType();

      MethodInfo mi = t1.GetMethod("Set");
      if (mi == null)
        mi = t1.GetMethod("set_Item");
      // The index is evaluated here, after the collection is found and after AssignmentExpression
      // has already evaluated the value.
      mi.Invoke(o, new object[] {Convert.ChangeType(e.evaluate(Context), mi.GetParameters()[0].ParameterType),
                                     Convert.ChangeType(value, mi.GetParameters()[1].ParameterType) });
      
    }

    public override string yyname { get { return "ArrayMemberExpression"; } }
    public override int yynum { get { return 44; } }
    public ArrayMemberExpression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// idn is the method name and alo the argument expressions.
  /// </summary>
  internal class FunctionCall : MemberExpression
  {
    //IdnExpression, Arguments
    IdnExpression idn;
    public ArgumentListOpt alo;
    public FunctionCall(Parser yyp, PrimaryExpression idn, ArgumentListOpt alo) : base(yyp) 
    {
      this.idn = (IdnExpression)idn;
      this.alo = alo;
    }

    /// <summary>
    /// Evaluates the arguments left to right, takes their runtime types, and looks up a method with
    /// that name and those parameter types on the receiver.
    /// </summary>
    public object CallFunction(ScriptContext Context, object obj)
    {
      try
      {
        List<object> args = new List<object>();
        List<Type> arg_types = new List<Type>();
        foreach (Expression e in alo.Nodes)
        {
          object val = e.evaluate(Context);
          args.Add(val);
          // A null argument makes GetType throw, and the catch below turns that into a plain
          // Exception.
          arg_types.Add(val.GetType());
        }
        Type t;
        // A Type receiver selects static methods on that type; otherwise the receiver's runtime
        // type is searched and the method is called on the instance.
        if (obj is Type)
          t = (Type)obj;
        else
          t = obj.GetType();

        // When no method matches, mi is null and Invoke throws NullReferenceException, which the
        // catch rewraps.
        MethodInfo mi = t.GetMethod(idn.IdName, arg_types.ToArray());
        return mi.Invoke(obj, args.ToArray());
      }
      catch (Exception ex) 
      {
        // Invoke wraps an exception thrown by the called method in its InnerException, so one
        // level is unwrapped; callers then see only a plain Exception with that message, not the
        // original type or stack trace.
        Exception temp = ex;
        if (ex.InnerException != null)
          temp = ex.InnerException;
        throw new Exception(temp.Message); 
      }
    }

    public override string yyname { get { return "FunctionCall"; } }
    public override int yynum { get { return 45; } }
    public FunctionCall(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// Base for leaf expressions: constants, identifiers and array literals.
  /// </summary>
  internal class PrimaryExpression : MemberExpression
  {
    public override string yyname { get { return "PrimaryExpression"; } }
    public override int yynum { get { return 46; } }
    public PrimaryExpression(Parser yyp) : base(yyp) { }
  }

  internal class ConstExpression : PrimaryExpression
  {
    public object val;
    public ConstExpression(Parser yyp, object val) : base(yyp) { this.val = val; }
    public ConstExpression(Parser yyp) : base(yyp) { }
    public override object evaluate(ScriptContext Context)
    {
      // Returns the same stored object on every evaluation.
      return val;
    }
    public override string yyname { get { return "ConstExpression"; } }
    public override int yynum { get { return 47; } }
  }

  internal class IdnExpression : PrimaryExpression
  {
    public string IdName;
    public IdnExpression(Parser yyp, string id) : base(yyp) { IdName = id; }
    public override object evaluate(ScriptContext Context)
    {
      // Resolves the name on every evaluation, so a later assignment is seen and an unknown name
      // raises NeedValue each time.
      return Context.Lookup(IdName);
    }
    public override string yyname { get { return "IdnExpression"; } }
    public override int yynum { get { return 48; } }
    public IdnExpression(Parser yyp) : base(yyp) { }
  }

  /// <summary>
  /// tn is the type name to look up in the context's type_table and args the constructor arguments.
  /// </summary>
  internal class NewExpression : Expression
  {
    public ArgumentListOpt args;
    public string tn;
    public NewExpression(Parser yyp, string tn, ArgumentListOpt args) : base(yyp) 
    {
      this.tn = tn;
      this.args = args;
    }

    //Overload Resolution
    public override object evaluate(ScriptContext Context)
    {
      // Arguments are evaluated left to right and their runtime types picked; a null argument
      // makes GetType throw NullReferenceException.
      object[] arg_val = new object[args.Nodes.Count];
      Type[] arg_types = new Type[args.Nodes.Count];

      for (int i = 0; i < args.Nodes.Count; i++)
      {
        arg_val[i] = ((Expression)args.Nodes[i]).evaluate(Context);
        arg_types[i] = arg_val[i].GetType();
      }

      Type t = Context.type_table[tn];
      // Searches for a constructor with exactly those parameter types, for example new Point(1, 2)
      // looks for one taking two ints. When none matches the result is null rather than an error.
      ConstructorInfo ci = t.GetConstructor(arg_types);
      if (ci != null)
        return ci.Invoke(arg_val);
      return null; 
    }

    public override string yyname { get { return "NewExpression"; } }
    public override int yynum { get { return 49; } }
    public NewExpression(Parser yyp) : base(yyp) { }
  }

  internal class ConstArrayExpression : PrimaryExpression
  {
    public ArgumentListOpt args;
    public ConstArrayExpression(Parser yyp, ArgumentListOpt args) : base(yyp) 
    {
      this.args = args; 
    }
    /// <summary>
    /// Builds a new object[] on every evaluation, with elements in source order and keeping their
    /// runtime types, for example [1, "a"] gives { 1, "a" }.
    /// </summary>
    public override object evaluate(ScriptContext Context)
    {
      object[] o = new object[args.Nodes.Count];
      for (int i = 0; i < args.Nodes.Count; i++)
        o[i] = ((Expression)args.Nodes[i]).evaluate(Context);
      return o; 
    }
    public override string yyname { get { return "ConstArrayExpression"; } }
    public override int yynum { get { return 50; } }
    public ConstArrayExpression(Parser yyp) : base(yyp) { }
  }


  internal class Condition : Expression
  {
    /// <summary>
    /// Wraps the test expression; with op null the Expression default case returns that
    /// expression's value.
    /// </summary>
    public Condition(Parser yyp, Expression exp) : base(yyp, exp) { }
    public override string yyname { get { return "Condition"; } }
    public override int yynum { get { return 51; } }
    public Condition(Parser yyp) : base(yyp) { }
  }

  internal class ArgumentListOpt : ArgumentList
  {
    /// <summary>
    /// Copies the wrapped list's nodes; the no-argument constructor gives an empty list, so a call
    /// with no arguments looks up a method with no parameters.
    /// </summary>
    public ArgumentListOpt(Parser yyp, ArgumentList pl) : base(yyp) { Nodes.AddRange(pl.Nodes); }
    public override string yyname { get { return "ArgumentListOpt"; } }
    public override int yynum { get { return 52; } }
    public ArgumentListOpt(Parser yyp) : base(yyp) { }
  }
}
