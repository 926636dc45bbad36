// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System.Collections;
using System.Collections.Generic;
using PythonSharp.Evaluate.Evaluators;
using PythonSharp.Expressions;
using PythonSharp.Runtime;

namespace PythonSharp.Commands
{
    // A statement. Run is an iterator that yields nested iterators (run by the Runner on its stack), null to wait for
    // the next frame, or a WaitForSeconds. Break, continue and return travel up as Frame.Signal.
    internal abstract class Stmt
    {
        public int Line;
        public abstract IEnumerator Run(Frame f);
    }

    internal static class Block
    {
        public static IEnumerator Run(List<Stmt> body, Frame f)
        {
            foreach (Stmt s in body)
            {
                yield return s.Run(f);
                if (f.Signal != Signal.None) yield break;
            }
        }

        // the end of one loop pass: true when the loop must stop. A pass that did not wait yields one frame.
        public static bool EndPass(Frame f, long waits, out bool yieldframe)
        {
            yieldframe = false;
            if (f.Signal == Signal.Break) { f.Signal = Signal.None; return true; }
            if (f.Signal == Signal.Return) return true;
            f.Signal = Signal.None;
            yieldframe = f.I.Waits == waits;
            return false;
        }
    }

    internal sealed class ExprStmt : Stmt
    {
        public Expr Value;
        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            return Value.EvalCo(f, new Cell());
        }
    }

    // x = v, x += v, a[i] = v (Op is null for '=', else the operator: + - * / // % **)
    internal sealed class Assign : Stmt
    {
        public Expr Target, Value;
        public string Op;

        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            Cell c = new Cell();
            if (Target is Name n)
            {
                yield return Value.EvalCo(f, c);
                f.Set(n.Id, Op == null ? c.V : Ops.Binary(Op, f.Get(n.Id), c.V));
                yield break;
            }
            yield return Target.Kids[0].EvalCo(f, c);
            object container = c.V;
            yield return Target.Kids[1].EvalCo(f, c);
            object index = c.V;
            yield return Value.EvalCo(f, c);
            Ops.SetItem(container, index, Op == null ? c.V : Ops.Binary(Op, Ops.GetItem(container, index), c.V));
        }
    }

    internal sealed class If : Stmt
    {
        public List<Expr> Conds = new List<Expr>();
        public List<List<Stmt>> Bodies = new List<List<Stmt>>();
        public List<Stmt> Else;

        public override IEnumerator Run(Frame f)
        {
            Cell c = new Cell();
            for (int i = 0; i < Conds.Count; i++)
            {
                f.I.Line = Conds[i].Line;
                yield return Conds[i].EvalCo(f, c);
                if (Ops.Truth(c.V)) { yield return Block.Run(Bodies[i], f); yield break; }
            }
            if (Else != null) yield return Block.Run(Else, f);
        }
    }

    internal sealed class While : Stmt
    {
        public Expr Cond;
        public List<Stmt> Body;

        public override IEnumerator Run(Frame f)
        {
            Cell c = new Cell();
            while (true)
            {
                long waits = f.I.Waits;
                f.I.Line = Line;
                yield return Cond.EvalCo(f, c);
                if (!Ops.Truth(c.V)) yield break;
                yield return Block.Run(Body, f);
                bool frame;
                if (Block.EndPass(f, waits, out frame)) yield break;
                if (frame) yield return null;
            }
        }
    }

    internal sealed class For : Stmt
    {
        public string Var;
        public Expr Seq;
        public List<Stmt> Body;

        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            Cell c = new Cell();
            yield return Seq.EvalCo(f, c);
            foreach (object item in Ops.Iterate(c.V))
            {
                long waits = f.I.Waits;
                f.Set(Var, item);
                yield return Block.Run(Body, f);
                bool frame;
                if (Block.EndPass(f, waits, out frame)) yield break;
                if (frame) yield return null;
            }
        }
    }

    internal sealed class Def : Stmt
    {
        public string Name;
        public string[] Params;
        public Expr[] Defaults; // null where a parameter has none
        public List<Stmt> Body;
        public HashSet<string> Globals = new HashSet<string>();

        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            object[] d = new object[Params.Length];
            for (int i = 0; i < d.Length; i++)
            {
                if (Defaults[i] == null) { d[i] = UserFunction.NoDefault; continue; }
                Cell c = new Cell();
                yield return Defaults[i].EvalCo(f, c);
                d[i] = c.V;
            }
            f.Set(Name, new UserFunction(this, d));
        }
    }

    internal sealed class Return : Stmt
    {
        public Expr Value;
        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            Cell c = new Cell();
            if (Value != null) yield return Value.EvalCo(f, c);
            f.Result = c.V;
            f.Signal = Signal.Return;
        }
    }

    internal sealed class Break : Stmt
    {
        public override IEnumerator Run(Frame f) { f.Signal = Signal.Break; yield break; }
    }

    internal sealed class Continue : Stmt
    {
        public override IEnumerator Run(Frame f) { f.Signal = Signal.Continue; yield break; }
    }

    // pass, and global (its names are taken by the parser)
    internal sealed class Pass : Stmt
    {
        public override IEnumerator Run(Frame f) { yield break; }
    }

    internal sealed class Import : Stmt
    {
        public List<string> Modules = new List<string>();
        public override IEnumerator Run(Frame f)
        {
            f.I.Line = Line;
            foreach (string m in Modules) f.I.Import(m);
            yield break;
        }
    }
}
