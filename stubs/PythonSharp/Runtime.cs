// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using PythonSharp.Commands;
using PythonSharp.Evaluate.Evaluators;
using PythonSharp.Exceptions;
using PythonSharp.Language;
using UnityEngine;

namespace PythonSharp.Runtime
{
    internal sealed class Cell { public object V; }

    internal enum Signal { None, Break, Continue, Return }

    // One run of a program: the component running it, the globals, the current line, how often it has waited.
    internal sealed class Interp
    {
        public readonly MonoBehaviour MB;
        public readonly IContext Globals;
        public readonly HashSet<string> Modules = new HashSet<string>();
        public int Line;
        public long Waits;
        public int Depth;

        public Interp(MonoBehaviour mb, IContext globals) { MB = mb; Globals = globals; }

        // import X: X must be in the component's list (getimports); the component is told with importloaded(index).
        // "time" (time_sleep, time_clock) is built in.
        public void Import(string name)
        {
            Modules.Add(name);
            if (name == "time") return;
            Type t = (object)MB == null ? null : MB.GetType();
            MethodInfo get = t?.GetMethod("getimports", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string[]).MakeByRefType() }, null);
            MethodInfo loaded = t?.GetMethod("importloaded", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(int) }, null);
            string[] list = null;
            if (get != null)
            {
                object[] a = { null };
                Invoke(get, a);
                list = a[0] as string[];
            }
            int pos = list == null ? -1 : Array.IndexOf(list, name);
            if (pos < 0) { Modules.Remove(name); throw new ImportError("No module named '" + name + "'"); }
            if (loaded != null) Invoke(loaded, new object[] { pos });
        }

        void Invoke(MethodInfo m, object[] args)
        {
            try { m.Invoke(MB, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    // The variables seen by the code running: a function's locals (null at module level), then the globals.
    internal sealed class Frame
    {
        public readonly Interp I;
        readonly Dictionary<string, object> locals;
        readonly HashSet<string> globalnames;
        public Signal Signal;
        public object Result;

        public Frame(Interp i, Dictionary<string, object> locals, HashSet<string> globalnames)
        {
            I = i; this.locals = locals; this.globalnames = globalnames;
        }

        public bool TryGet(string name, out object v)
        {
            if (locals != null && locals.TryGetValue(name, out v)) return true;
            if (I.Globals is Context c) return c.values.TryGetValue(name, out v);
            v = null;
            if (!I.Globals.HasValue(name)) return false;
            v = I.Globals.GetValue(name);
            return true;
        }

        public object Get(string name)
        {
            object v;
            if (TryGet(name, out v)) return v;
            throw new NameError("name '" + name + "' is not defined");
        }

        public void Set(string name, object v)
        {
            if (locals != null && (globalnames == null || !globalnames.Contains(name))) locals[name] = v;
            else I.Globals.SetValue(name, v);
        }
    }

    // The enumerator handed to the scheduler. Statements and calls are nested iterators; the Runner keeps them on
    // its own stack, so what it yields is only null or a WaitForSeconds (flat). After an error it is finished.
    internal sealed class Runner : IEnumerator
    {
        readonly Interp I;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object current;
        bool done;

        public Runner(Interp i, IEnumerator main) { I = i; stack.Push(main); }

        public object Current { get { return current; } }
        public void Reset() { throw new NotSupportedException(); }

        public bool MoveNext()
        {
            current = null;
            if (done) return false;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    object c = top.Current;
                    if (c is IEnumerator nested) { stack.Push(nested); continue; }
                    current = c;
                    I.Waits++;
                    return true;
                }
            }
            catch (Exception e)
            {
                done = true;
                stack.Clear();
                if (e is PythonError pe && pe.Line == 0) pe.Line = I.Line;
                throw;
            }
            done = true;
            return false;
        }
    }

    // def f(a, b=1): the function value; its body runs as nested steps of the caller's coroutine.
    internal sealed class UserFunction
    {
        public static readonly object NoDefault = new object();
        public readonly Def Def;
        readonly object[] defaults;

        public UserFunction(Def def, object[] defaults) { Def = def; this.defaults = defaults; }

        public IEnumerator Invoke(Interp I, List<object> args, Dictionary<string, object> kw, Cell r)
        {
            Frame f = new Frame(I, Bind(args, kw), Def.Globals);
            if (++I.Depth > 1000) throw new RecursionError("maximum recursion depth exceeded");
            yield return Block.Run(Def.Body, f);
            I.Depth--;
            r.V = f.Signal == Signal.Return ? f.Result : null;
        }

        Dictionary<string, object> Bind(List<object> args, Dictionary<string, object> kw)
        {
            string[] ps = Def.Params;
            string name = Def.Name + "()";
            if (args.Count > ps.Length)
                throw new TypeError(name + " takes " + ps.Length + " positional argument" + (ps.Length == 1 ? "" : "s") + " but " + args.Count + (args.Count == 1 ? " was" : " were") + " given");
            Dictionary<string, object> locals = new Dictionary<string, object>();
            for (int i = 0; i < args.Count; i++) locals[ps[i]] = args[i];
            if (kw != null)
                foreach (KeyValuePair<string, object> p in kw)
                {
                    if (Array.IndexOf(ps, p.Key) < 0) throw new TypeError(name + " got an unexpected keyword argument '" + p.Key + "'");
                    if (locals.ContainsKey(p.Key)) throw new TypeError(name + " got multiple values for argument '" + p.Key + "'");
                    locals[p.Key] = p.Value;
                }
            for (int i = 0; i < ps.Length; i++)
            {
                if (locals.ContainsKey(ps[i])) continue;
                if (defaults[i] == NoDefault) throw new TypeError(name + " missing required argument '" + ps[i] + "'");
                locals[ps[i]] = defaults[i];
            }
            return locals;
        }
    }

    // range(stop), range(start, stop[, step]), computed lazily
    internal sealed class RangeValue
    {
        public readonly long Start, Stop, Step;
        public RangeValue(long start, long stop, long step) { Start = start; Stop = stop; Step = step; }
        public int Count { get { return (int)Math.Max(0, Step > 0 ? (Stop - Start + Step - 1) / Step : (Start - Stop - Step - 1) / -Step); } }
        public object Get(int i) { return Ops.Norm(Start + i * Step); }
    }

    // A function of the Machine. Waits: the call's result is a WaitForSeconds that the program yields (time_sleep).
    internal sealed class Builtin : IFunction
    {
        public readonly string Name;
        public readonly bool Waits;
        readonly Func<MonoBehaviour, IList<object>, IDictionary<string, object>, object> body;

        public Builtin(string name, bool waits, Func<MonoBehaviour, IList<object>, IDictionary<string, object>, object> body)
        {
            Name = name; Waits = waits; this.body = body;
        }

        public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
        {
            if (Name != "print" && namedArguments != null && namedArguments.Count > 0) throw new TypeError(Name + "() takes no keyword arguments");
            return body(MB, arguments ?? new List<object>(), namedArguments);
        }
    }

    internal static class Builtins
    {
        static void Add(Context c, string name, int min, int max, Func<IList<object>, object> body)
        {
            c.SetValue(name, new Builtin(name, name == "time_sleep", (mb, a, kw) => { Count(name, a, min, max); return body(a); }));
        }

        static void Count(string name, IList<object> a, int min, int max)
        {
            if (a.Count >= min && a.Count <= max) return;
            string n = min == max ? (min == 0 ? "no arguments" : min == 1 ? "exactly one argument" : min + " arguments")
                : max == int.MaxValue ? "at least " + min + " argument" + (min == 1 ? "" : "s") : min + " to " + max + " arguments";
            throw new TypeError(name + "() takes " + n + " (" + a.Count + " given)");
        }

        public static void Register(Context c)
        {
            c.SetValue("print", new Builtin("print", false, Print));
            Add(c, "len", 1, 1, a => Ops.Len(a[0]));
            Add(c, "time_sleep", 1, 1, a =>
            {
                double s = Ops.Number("time_sleep", a[0]);
                if (s < 0) throw new ValueError("sleep length must be non-negative");
                return new WaitForSeconds((float)s);
            });
            Add(c, "time_clock", 0, 0, a => Ops.FromSingle(Time.time));
            Add(c, "range", 1, 3, Range);
            Add(c, "int", 0, 1, a => a.Count == 0 ? 0 : Ops.ToInt(a[0]));
            Add(c, "float", 0, 1, a => a.Count == 0 ? 0.0 : Ops.ToFloat(a[0]));
            Add(c, "str", 0, 1, a => a.Count == 0 ? "" : Ops.Str(a[0]));
            Add(c, "abs", 1, 1, a => Ops.Abs(a[0]));
            Add(c, "round", 1, 2, Round);
            Add(c, "min", 1, int.MaxValue, a => MinMax("min", "<", a));
            Add(c, "max", 1, int.MaxValue, a => MinMax("max", ">", a));
            // the help text of a device proposes turnlight(true)
            c.SetValue("true", true);
            c.SetValue("false", false);
        }

        // print(a, b, sep=' ', end='\n'): the text goes to the component's cout(string) (ipython's console)
        static object Print(MonoBehaviour mb, IList<object> a, IDictionary<string, object> kw)
        {
            string sep = " ", end = "\n";
            if (kw != null)
                foreach (KeyValuePair<string, object> p in kw)
                {
                    if (p.Key == "sep") sep = p.Value == null ? " " : Ops.Str(p.Value);
                    else if (p.Key == "end") end = p.Value == null ? "\n" : Ops.Str(p.Value);
                    else throw new TypeError("'" + p.Key + "' is an invalid keyword argument for print()");
                }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < a.Count; i++) sb.Append(i > 0 ? sep : "").Append(Ops.Str(a[i]));
            sb.Append(end);
            if (mb != null) mb.SendMessage("cout", sb.ToString(), SendMessageOptions.DontRequireReceiver);
            return null;
        }

        static object Range(IList<object> a)
        {
            long[] v = new long[a.Count];
            for (int i = 0; i < v.Length; i++)
            {
                if (Ops.Kind(a[i]) != 1) throw new TypeError("'" + Ops.TypeName(a[i]) + "' object cannot be interpreted as an integer");
                v[i] = Ops.ToLong(a[i]);
            }
            if (v.Length == 1) return new RangeValue(0, v[0], 1);
            if (v.Length == 3 && v[2] == 0) throw new ValueError("range() arg 3 must not be zero");
            return new RangeValue(v[0], v[1], v.Length == 3 ? v[2] : 1);
        }

        static object Round(IList<object> a)
        {
            if (Ops.Kind(a[0]) == 0) throw new TypeError("type " + Ops.TypeName(a[0]) + " doesn't define __round__ method");
            bool digits = a.Count == 2 && a[1] != null;
            if (Ops.Kind(a[0]) == 1) return Ops.Norm(Ops.ToLong(a[0]));
            double d = Ops.ToDouble(a[0]);
            if (!digits) return Ops.ToInt(Math.Round(d, MidpointRounding.ToEven));
            if (Ops.Kind(a[1]) != 1) throw new TypeError("'" + Ops.TypeName(a[1]) + "' object cannot be interpreted as an integer");
            return Math.Round(d, (int)Math.Max(0, Math.Min(15, Ops.ToLong(a[1]))), MidpointRounding.ToEven);
        }

        static object MinMax(string name, string op, IList<object> a)
        {
            List<object> items = new List<object>();
            if (a.Count == 1) items.AddRange(Ops.Iterate(a[0]));
            else items.AddRange(a);
            if (items.Count == 0) throw new ValueError(name + "() arg is an empty sequence");
            object best = items[0];
            foreach (object o in items) if (Ops.Compare(op, o, best)) best = o;
            return best;
        }
    }
}
