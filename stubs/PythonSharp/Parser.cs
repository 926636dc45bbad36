// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System.Collections.Generic;
using PythonSharp.Commands;
using PythonSharp.Exceptions;
using PythonSharp.Expressions;
using PythonSharp.Parsing.Tree;

namespace PythonSharp.Compiler
{
    // Compiles a whole program. A syntax error is a PythonSharp.Exceptions.SyntaxError (or IndentationError) thrown
    // from a method of this class; its Message reads e.g. "SyntaxError: expected ':' at line 3".
    public partial class Parser
    {
        static readonly HashSet<string> keywords = new HashSet<string> {
            "and", "or", "not", "if", "elif", "else", "while", "for", "in", "def", "return", "break", "continue", "pass",
            "import", "from", "global", "True", "False", "None", "is", "lambda", "class", "try", "except", "finally",
            "with", "as", "yield", "del", "raise", "assert", "nonlocal", "async", "await" };
        static readonly HashSet<string> unsupported = new HashSet<string> {
            "class", "try", "except", "finally", "with", "yield", "del", "raise", "assert", "nonlocal", "async", "await", "lambda", "is" };
        static readonly string[] compares = { "<", "<=", ">", ">=", "==", "!=" };

        readonly string text;
        List<Token> toks;
        int p;
        int loops, funcs;
        HashSet<string> globals; // the names declared global in the function being compiled

        public Parser(string text) { this.text = text ?? ""; }

        public ICommand CompileCommandList()
        {
            toks = Tokenize();
            p = 0; loops = 0; funcs = 0; globals = null;
            List<Stmt> body = new List<Stmt>();
            while (Peek.Kind != TK.End) Statement(body);
            return new CommandList(body);
        }

        Token Peek { get { return toks[p]; } }
        Token Next() { return toks[p++]; }
        bool Accept(string s) { if (!Peek.Is(s)) return false; p++; return true; }
        bool Keyword(Token t) { return t.Kind == TK.Name && keywords.Contains(t.Text); }
        bool LineEnd { get { return Peek.Kind == TK.Newline || Peek.Kind == TK.End || Peek.Is(";"); } }

        static string Describe(Token t)
        {
            switch (t.Kind)
            {
                case TK.Newline: return "end of line";
                case TK.End: return "end of program";
                case TK.Indent: return "indentation";
                case TK.Dedent: return "unindent";
                case TK.String: return t.Text;
                default: return "'" + t.Text + "'";
            }
        }

        SyntaxError Invalid() { return Err("invalid syntax near " + Describe(Peek), Peek.Line); }

        Token Expect(string s)
        {
            if (!Peek.Is(s)) throw Err("expected '" + s + "'" + (Peek.Kind == TK.Newline ? "" : " near " + Describe(Peek)), Peek.Line);
            return Next();
        }

        string Identifier()
        {
            if (Peek.Kind != TK.Name || Keyword(Peek)) throw Err("expected a name near " + Describe(Peek), Peek.Line);
            return Next().Text;
        }

        // ---- statements ----

        void Statement(List<Stmt> into)
        {
            Token t = Peek;
            if (t.Kind == TK.Indent) throw IndentErr("unexpected indent", t.Line);
            if (t.Kind == TK.Dedent || t.Kind == TK.Newline) throw Invalid();
            if (t.Kind == TK.Name && unsupported.Contains(t.Text)) throw Err("'" + t.Text + "' is not supported", t.Line);
            if (t.Is("if")) into.Add(If());
            else if (t.Is("while")) into.Add(While());
            else if (t.Is("for")) into.Add(For());
            else if (t.Is("def")) into.Add(Def());
            else SimpleLine(into);
        }

        // simple statements separated by ';' up to the end of the line
        void SimpleLine(List<Stmt> into)
        {
            do
            {
                if (LineEnd) break;
                into.Add(Simple());
            } while (Accept(";"));
            if (Peek.Kind == TK.Newline) p++;
            else if (Peek.Kind != TK.End) throw Invalid();
        }

        // ':' then an indented block, or simple statements on the same line
        List<Stmt> Block(string what, int line)
        {
            Expect(":");
            List<Stmt> body = new List<Stmt>();
            if (Peek.Kind != TK.Newline) { SimpleLine(body); return body; }
            p++;
            if (Peek.Kind != TK.Indent) throw IndentErr("expected an indented block after " + what, line);
            p++;
            while (Peek.Kind != TK.Dedent && Peek.Kind != TK.End) Statement(body);
            if (Peek.Kind == TK.Dedent) p++;
            return body;
        }

        Stmt If()
        {
            Token t = Next();
            If s = new If { Line = t.Line };
            s.Conds.Add(Expression());
            s.Bodies.Add(Block("'if' statement", t.Line));
            while (Peek.Is("elif"))
            {
                Token e = Next();
                s.Conds.Add(Expression());
                s.Bodies.Add(Block("'elif' statement", e.Line));
            }
            if (Peek.Is("else")) { Token e = Next(); s.Else = Block("'else'", e.Line); }
            return s;
        }

        Stmt While()
        {
            Token t = Next();
            Expr cond = Expression();
            loops++;
            List<Stmt> body = Block("'while' statement", t.Line);
            loops--;
            return new While { Line = t.Line, Cond = cond, Body = body };
        }

        Stmt For()
        {
            Token t = Next();
            string v = Identifier();
            Expect("in");
            Expr seq = Expression();
            loops++;
            List<Stmt> body = Block("'for' statement", t.Line);
            loops--;
            return new For { Line = t.Line, Var = v, Seq = seq, Body = body };
        }

        Stmt Def()
        {
            Token t = Next();
            Def d = new Def { Line = t.Line, Name = Identifier() };
            Expect("(");
            List<string> ps = new List<string>();
            List<Expr> defaults = new List<Expr>();
            while (!Peek.Is(")"))
            {
                int line = Peek.Line;
                string name = Identifier();
                if (ps.Contains(name)) throw Err("duplicate argument '" + name + "' in function definition", line);
                ps.Add(name);
                Expr dv = Accept("=") ? Expression() : null;
                if (dv == null && defaults.Count > 0 && defaults[defaults.Count - 1] != null)
                    throw Err("non-default argument follows default argument", line);
                defaults.Add(dv);
                if (!Accept(",")) break;
            }
            Expect(")");
            d.Params = ps.ToArray();
            d.Defaults = defaults.ToArray();
            int outerloops = loops;
            HashSet<string> outerglobals = globals;
            loops = 0; funcs++; globals = d.Globals;
            d.Body = Block("function definition", t.Line);
            loops = outerloops; funcs--; globals = outerglobals;
            return d;
        }

        Stmt Simple()
        {
            Token t = Peek;
            int line = t.Line;
            if (t.Kind == TK.Name && unsupported.Contains(t.Text)) throw Err("'" + t.Text + "' is not supported", line);
            switch (t.Kind == TK.Name ? t.Text : "")
            {
                case "pass": p++; return new Pass { Line = line };
                case "break":
                    if (loops == 0) throw Err("'break' outside loop", line);
                    p++; return new Break { Line = line };
                case "continue":
                    if (loops == 0) throw Err("'continue' not properly in loop", line);
                    p++; return new Continue { Line = line };
                case "return":
                    if (funcs == 0) throw Err("'return' outside function", line);
                    p++; return new Return { Line = line, Value = LineEnd ? null : Expression() };
                case "import":
                {
                    p++;
                    Import s = new Import { Line = line };
                    do s.Modules.Add(Module()); while (Accept(","));
                    return s;
                }
                case "from":
                {
                    p++;
                    Import s = new Import { Line = line };
                    s.Modules.Add(Module());
                    Expect("import");
                    if (!Accept("*")) throw Err("only 'from module import *' is supported", line);
                    return s;
                }
                case "global":
                    p++;
                    do { string name = Identifier(); if (globals != null) globals.Add(name); } while (Accept(","));
                    return new Pass { Line = line };
            }
            Expr e = Expression();
            string op = null;
            if (Peek.Kind == TK.Op && (Peek.Text == "=" || (Peek.Text.Length >= 2 && Peek.Text.EndsWith("=") && Peek.Text != "==" && Peek.Text != "!=" && Peek.Text != "<=" && Peek.Text != ">=")))
                op = Next().Text;
            if (op == null) return new ExprStmt { Line = line, Value = e };
            if (!(e is Name) && !(e is Index))
                throw Err("cannot assign to " + (e is Call ? "function call" : e is Const ? "literal" : "expression"), line);
            Expr v = Expression();
            if (Peek.Is("=")) throw Err("chained assignment is not supported", line);
            return new Assign { Line = line, Target = e, Op = op == "=" ? null : op.Substring(0, op.Length - 1), Value = v };
        }

        // a module name: [a-z0-9] as substub makes it, may start with a digit
        string Module()
        {
            if (Peek.Kind == TK.Number && Peek.Value is int) return Next().Text;
            string name = Identifier();
            if (Peek.Is(".")) throw Err("dotted module names are not supported", Peek.Line);
            return name;
        }

        // ---- expressions, by rising precedence ----

        Expr Expression() { return Or(); }

        Expr Or()
        {
            Expr e = And();
            while (Peek.Is("or")) { int line = Next().Line; e = new BoolOp(false, e, And(), line); }
            return e;
        }

        Expr And()
        {
            Expr e = Not();
            while (Peek.Is("and")) { int line = Next().Line; e = new BoolOp(true, e, Not(), line); }
            return e;
        }

        Expr Not()
        {
            if (!Peek.Is("not")) return Comparison();
            int line = Next().Line;
            return new Unary("not", Not(), line);
        }

        Expr Comparison()
        {
            Expr e = Arith();
            List<string> ops = new List<string>();
            List<Expr> operands = new List<Expr> { e };
            while (Peek.Kind == TK.Op && System.Array.IndexOf(compares, Peek.Text) >= 0)
            {
                ops.Add(Next().Text);
                operands.Add(Arith());
            }
            return ops.Count == 0 ? e : new Compare(ops.ToArray(), operands.ToArray(), e.Line);
        }

        Expr Arith()
        {
            Expr e = Term();
            while (Peek.Is("+") || Peek.Is("-")) { Token t = Next(); e = new Binary(t.Text, e, Term(), t.Line); }
            return e;
        }

        Expr Term()
        {
            Expr e = Factor();
            while (Peek.Is("*") || Peek.Is("/") || Peek.Is("//") || Peek.Is("%")) { Token t = Next(); e = new Binary(t.Text, e, Factor(), t.Line); }
            return e;
        }

        Expr Factor()
        {
            if (Peek.Is("-") || Peek.Is("+"))
            {
                Token t = Next();
                Expr x = Factor();
                if (t.Text == "-" && x is Const c && c.Value is int i && i != int.MinValue) return new Const(-i, t.Line);
                if (t.Text == "-" && x is Const d && d.Value is double r) return new Const(-r, t.Line);
                return new Unary(t.Text, x, t.Line);
            }
            return Power();
        }

        Expr Power()
        {
            Expr e = Primary();
            if (Peek.Is("**")) { Token t = Next(); e = new Binary("**", e, Factor(), t.Line); }
            return e;
        }

        Expr Primary()
        {
            Expr e = Atom();
            while (true)
            {
                if (Peek.Is("(")) e = CallArgs(e, Next().Line);
                else if (Peek.Is("[")) { int line = Next().Line; Expr i = Expression(); Expect("]"); e = new Index(e, i, line); }
                else if (Peek.Is(".")) { int line = Next().Line; e = new Attribute(e, Identifier(), line); }
                else return e;
            }
        }

        Expr CallArgs(Expr fn, int line)
        {
            List<Expr> args = new List<Expr>();
            List<string> names = new List<string>();
            List<Expr> values = new List<Expr>();
            while (!Peek.Is(")"))
            {
                if (Peek.Kind == TK.Name && !Keyword(Peek) && toks[p + 1].Is("="))
                {
                    string name = Next().Text;
                    p++;
                    if (names.Contains(name)) throw Err("keyword argument repeated: " + name, line);
                    names.Add(name);
                    values.Add(Expression());
                }
                else
                {
                    if (names.Count > 0) throw Err("positional argument follows keyword argument", Peek.Line);
                    args.Add(Expression());
                }
                if (!Accept(",")) break;
            }
            Expect(")");
            return new Call(fn, args.ToArray(), names.ToArray(), values.ToArray(), line);
        }

        Expr Atom()
        {
            Token t = Peek;
            switch (t.Kind)
            {
                case TK.Number: p++; return new Const(t.Value, t.Line);
                case TK.String:
                {
                    string s = "";
                    while (Peek.Kind == TK.String) s += (string)Next().Value;
                    return new Const(s, t.Line);
                }
                case TK.Name:
                    if (t.Text == "True") { p++; return new Const(true, t.Line); }
                    if (t.Text == "False") { p++; return new Const(false, t.Line); }
                    if (t.Text == "None") { p++; return new Const(null, t.Line); }
                    if (Keyword(t)) throw Invalid();
                    p++;
                    return new Name(t.Text, t.Line);
            }
            if (Accept("("))
            {
                Expr e = Expression();
                if (Peek.Is(",")) throw Err("tuples are not supported", Peek.Line);
                Expect(")");
                return e;
            }
            if (Accept("["))
            {
                List<Expr> items = new List<Expr>();
                while (!Peek.Is("]"))
                {
                    items.Add(Expression());
                    if (!Accept(",")) break;
                }
                Expect("]");
                return new ListExpr(items.ToArray(), t.Line);
            }
            throw Invalid();
        }
    }
}
