// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using PythonSharp.Evaluate.Evaluators;
using PythonSharp.Exceptions;
using PythonSharp.Language;
using PythonSharp.Runtime;

namespace PythonSharp.Expressions
{
    // An expression. Eval computes it at once. An expression that holds a call (Co) is computed by EvalCo instead,
    // as steps of the program's coroutine: a user function or time_sleep called inside it may wait.
    internal abstract class Expr
    {
        public int Line;
        public bool Co;
        public Expr[] Kids = new Expr[0];

        protected void Init(int line, params Expr[] kids)
        {
            Line = line;
            Kids = kids;
            foreach (Expr k in kids) Co |= k.Co;
        }

        public virtual object Eval(Frame f)
        {
            object[] v = new object[Kids.Length];
            for (int i = 0; i < v.Length; i++) v[i] = Kids[i].Eval(f);
            return Combine(f, v);
        }

        protected virtual object Combine(Frame f, object[] v) { throw new InvalidOperationException(); }

        public virtual IEnumerator EvalCo(Frame f, Cell r)
        {
            if (!Co) { r.V = Eval(f); yield break; }
            object[] v = new object[Kids.Length];
            yield return EvalKids(f, v);
            r.V = Combine(f, v);
        }

        protected IEnumerator EvalKids(Frame f, object[] v)
        {
            for (int i = 0; i < v.Length; i++)
            {
                if (!Kids[i].Co) { v[i] = Kids[i].Eval(f); continue; }
                Cell c = new Cell();
                yield return Kids[i].EvalCo(f, c);
                v[i] = c.V;
            }
        }
    }

    internal sealed class Const : Expr
    {
        public readonly object Value;
        public Const(object value, int line) { Value = value; Line = line; }
        public override object Eval(Frame f) { return Value; }
    }

    internal sealed class Name : Expr
    {
        public readonly string Id;
        public Name(string id, int line) { Id = id; Line = line; }
        public override object Eval(Frame f) { return f.Get(Id); }
    }

    internal sealed class ListExpr : Expr
    {
        public ListExpr(Expr[] items, int line) { Init(line, items); }
        protected override object Combine(Frame f, object[] v) { return new List<object>(v); }
    }

    internal sealed class Index : Expr
    {
        public Index(Expr target, Expr index, int line) { Init(line, target, index); }
        protected override object Combine(Frame f, object[] v) { return Ops.GetItem(v[0], v[1]); }
    }

    // a.b: only to report a clear error, e.g. for a device function the keyword table does not know
    internal sealed class Attribute : Expr
    {
        readonly string attr;
        public Attribute(Expr target, string attr, int line) { this.attr = attr; Init(line, target); }

        public override object Eval(Frame f)
        {
            object v;
            if (Kids[0] is Name n && !f.TryGet(n.Id, out v) && f.I.Modules.Contains(n.Id))
                throw new AttributeError("module '" + n.Id + "' has no attribute '" + attr + "'");
            return base.Eval(f);
        }

        protected override object Combine(Frame f, object[] v)
        {
            throw new AttributeError("'" + Ops.TypeName(v[0]) + "' object has no attribute '" + attr + "'");
        }
    }

    internal sealed class Unary : Expr
    {
        readonly string op;
        public Unary(string op, Expr x, int line) { this.op = op; Init(line, x); }
        protected override object Combine(Frame f, object[] v) { return op == "not" ? !Ops.Truth(v[0]) : Ops.Unary(op, v[0]); }
    }

    internal sealed class Binary : Expr
    {
        readonly string op;
        public Binary(string op, Expr a, Expr b, int line) { this.op = op; Init(line, a, b); }
        protected override object Combine(Frame f, object[] v) { return Ops.Binary(op, v[0], v[1]); }
    }

    // and / or: the value of the operand that decides, the right one computed only when needed
    internal sealed class BoolOp : Expr
    {
        readonly bool and;
        public BoolOp(bool and, Expr a, Expr b, int line) { this.and = and; Init(line, a, b); }

        public override object Eval(Frame f)
        {
            object x = Kids[0].Eval(f);
            return Ops.Truth(x) == and ? Kids[1].Eval(f) : x;
        }

        public override IEnumerator EvalCo(Frame f, Cell r)
        {
            if (!Co) { r.V = Eval(f); yield break; }
            yield return Kids[0].EvalCo(f, r);
            if (Ops.Truth(r.V) == and) yield return Kids[1].EvalCo(f, r);
        }
    }

    // a < b <= c: chained, stops at the first false comparison
    internal sealed class Compare : Expr
    {
        readonly string[] ops;
        public Compare(string[] ops, Expr[] operands, int line) { this.ops = ops; Init(line, operands); }

        public override object Eval(Frame f)
        {
            object a = Kids[0].Eval(f);
            for (int i = 0; i < ops.Length; i++)
            {
                object b = Kids[i + 1].Eval(f);
                if (!Ops.Compare(ops[i], a, b)) return false;
                a = b;
            }
            return true;
        }

        public override IEnumerator EvalCo(Frame f, Cell r)
        {
            if (!Co) { r.V = Eval(f); yield break; }
            Cell c = new Cell();
            yield return Kids[0].EvalCo(f, c);
            object a = c.V;
            for (int i = 0; i < ops.Length; i++)
            {
                yield return Kids[i + 1].EvalCo(f, c);
                if (!Ops.Compare(ops[i], a, c.V)) { r.V = false; yield break; }
                a = c.V;
            }
            r.V = true;
        }
    }

    // f(a, b, k=v). A user function runs its body as nested steps; time_sleep yields its WaitForSeconds;
    // a host IFunction gets the name it was called under, a List<object> of the values and null when no keywords.
    internal sealed class Call : Expr
    {
        readonly int npos;
        readonly string[] names;

        public Call(Expr fn, Expr[] args, string[] names, Expr[] values, int line)
        {
            Expr[] kids = new Expr[1 + args.Length + values.Length];
            kids[0] = fn;
            args.CopyTo(kids, 1);
            values.CopyTo(kids, 1 + args.Length);
            Init(line, kids);
            Co = true;
            npos = args.Length;
            this.names = names;
        }

        public override object Eval(Frame f) { throw new InvalidOperationException("a call runs through EvalCo"); }

        public override IEnumerator EvalCo(Frame f, Cell r)
        {
            object[] v = new object[Kids.Length];
            yield return EvalKids(f, v);
            object fn = v[0];
            List<object> args = new List<object>(npos);
            for (int i = 0; i < npos; i++) args.Add(v[1 + i]);
            Dictionary<string, object> kw = null;
            if (names.Length > 0)
            {
                kw = new Dictionary<string, object>();
                for (int i = 0; i < names.Length; i++) kw[names[i]] = v[1 + npos + i];
            }
            Interp I = f.I;
            int line = I.Line;
            if (fn is UserFunction uf)
            {
                yield return uf.Invoke(I, args, kw, r);
                I.Line = line;
            }
            else if (fn is IFunction fi)
            {
                object res = fi.Apply(Kids[0] is Name n ? n.Id : "", I.MB, I.Globals, args, kw);
                if (fn is Builtin b && b.Waits)
                {
                    if (res != null) yield return res;
                    r.V = null;
                }
                else r.V = Ops.FromNet(res);
            }
            else throw new TypeError("'" + Ops.TypeName(fn) + "' object is not callable");
        }
    }
}
