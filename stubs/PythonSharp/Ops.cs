// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PythonSharp.Exceptions;
using PythonSharp.Language;
using PythonSharp.Runtime;

namespace PythonSharp.Evaluate.Evaluators
{
    // Python semantics on .NET values. Integers are int (long when larger), reals double; the host's functions
    // may also hand in float (Single), uint and the like, bool, string: every mix is accepted.
    internal static class Ops
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        // 0: not a number, 1: integer (bool included), 2: real
        public static int Kind(object o)
        {
            if (o == null || o is string || o is char) return 0;
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Boolean: case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: return 1;
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return 2;
                default: return 0;
            }
        }

        public static object Norm(long v) { return v >= int.MinValue && v <= int.MaxValue ? (object)(int)v : v; }

        public static long ToLong(object o) { return o is bool b ? (b ? 1 : 0) : Convert.ToInt64(o, inv); }

        public static double ToDouble(object o)
        {
            if (o is bool b) return b ? 1 : 0;
            if (o is float f) return FromSingle(f);
            return Convert.ToDouble(o, inv);
        }

        // 0.1f becomes 0.1, not 0.10000000149011612
        public static double FromSingle(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return f;
            return double.Parse(f.ToString("R", inv), inv);
        }

        // a value returned by a host function, as the program sees it
        public static object FromNet(object o)
        {
            if (o == null || o is int || o is double || o is bool || o is string) return o;
            if (o is float f) return FromSingle(f);
            if (o is char ch) return ch.ToString();
            if (o is ulong u) return u <= long.MaxValue ? Norm((long)u) : (object)(double)u;
            int k = Kind(o);
            if (k == 1) return Norm(ToLong(o));
            if (k == 2) return ToDouble(o);
            return o;
        }

        public static string TypeName(object o)
        {
            if (o == null) return "NoneType";
            if (o is bool) return "bool";
            if (o is string) return "str";
            if (o is RangeValue) return "range";
            if (o is UserFunction) return "function";
            if (o is IFunction) return "builtin_function_or_method";
            if (o is IList) return "list";
            int k = Kind(o);
            return k == 1 ? "int" : k == 2 ? "float" : o.GetType().Name;
        }

        public static bool Truth(object o)
        {
            if (o == null) return false;
            if (o is bool b) return b;
            if (o is string s) return s.Length > 0;
            int k = Kind(o);
            if (k == 1) return ToLong(o) != 0;
            if (k == 2) return ToDouble(o) != 0;
            if (o is ICollection c) return c.Count > 0;
            if (o is RangeValue r) return r.Count > 0;
            return true;
        }

        // ---- text ----

        public static string Str(object o)
        {
            if (o == null) return "None";
            if (o is bool b) return b ? "True" : "False";
            if (o is string s) return s;
            int k = Kind(o);
            if (k == 2) return FormatFloat(ToDouble(o));
            if (k == 1) return Convert.ToString(o, inv);
            if (o is IList l)
            {
                StringBuilder sb = new StringBuilder("[");
                for (int i = 0; i < l.Count; i++) sb.Append(i > 0 ? ", " : "").Append(Repr(l[i]));
                return sb.Append(']').ToString();
            }
            if (o is RangeValue r) return "range(" + r.Start + ", " + r.Stop + (r.Step != 1 ? ", " + r.Step : "") + ")";
            if (o is UserFunction f) return "<function " + f.Def.Name + ">";
            if (o is Builtin bf) return "<built-in function " + bf.Name + ">";
            return o.ToString();
        }

        public static string Repr(object o)
        {
            if (!(o is string s)) return Str(o);
            char q = s.IndexOf('\'') >= 0 && s.IndexOf('"') < 0 ? '"' : '\'';
            StringBuilder sb = new StringBuilder().Append(q);
            foreach (char c in s)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\t') sb.Append("\\t");
                else if (c == '\r') sb.Append("\\r");
                else if (c == q) sb.Append('\\').Append(c);
                else sb.Append(c);
            }
            return sb.Append(q).ToString();
        }

        // as Python's repr: 400.0, 12.5, 0.001, 1e-05, 1e+16
        public static string FormatFloat(double d)
        {
            if (double.IsNaN(d)) return "nan";
            if (double.IsInfinity(d)) return d > 0 ? "inf" : "-inf";
            if (d == 0) return 1 / d < 0 ? "-0.0" : "0.0";
            string r = d.ToString("R", inv), sign = "";
            if (r[0] == '-') { sign = "-"; r = r.Substring(1); }
            int e = 0, ei = r.IndexOf('E');
            if (ei >= 0) { e = int.Parse(r.Substring(ei + 1), inv); r = r.Substring(0, ei); }
            int dot = r.IndexOf('.');
            string digits = dot >= 0 ? r.Remove(dot, 1) : r;
            int point = dot >= 0 ? dot : r.Length;
            int lead = 0;
            while (lead < digits.Length - 1 && digits[lead] == '0') lead++;
            digits = digits.Substring(lead).TrimEnd('0');
            int exp = point - lead + e - 1; // the power of ten of the first digit
            if (exp < -4 || exp >= 16)
                return sign + digits[0] + (digits.Length > 1 ? "." + digits.Substring(1) : "") + "e" + (exp < 0 ? "-" : "+") + Math.Abs(exp).ToString("00", inv);
            if (exp < 0) return sign + "0." + new string('0', -exp - 1) + digits;
            if (digits.Length <= exp + 1) return sign + digits.PadRight(exp + 1, '0') + ".0";
            return sign + digits.Substring(0, exp + 1) + "." + digits.Substring(exp + 1);
        }

        // ---- conversions ----

        public static double Number(string fn, object o)
        {
            if (Kind(o) == 0) throw new TypeError(fn + "() argument must be a number, not '" + TypeName(o) + "'");
            return ToDouble(o);
        }

        public static object ToInt(object o)
        {
            int k = Kind(o);
            if (k == 1) return Norm(ToLong(o));
            if (k == 2)
            {
                double d = ToDouble(o);
                if (double.IsNaN(d) || double.IsInfinity(d)) throw new ValueError("cannot convert float " + FormatFloat(d) + " to integer");
                if (Math.Abs(d) >= 9.2e18) throw new OverflowError("integer result too large");
                return Norm((long)Math.Truncate(d));
            }
            long v;
            if (o is string s && long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, inv, out v)) return Norm(v);
            if (o is string) throw new ValueError("invalid literal for int() with base 10: " + Repr(o));
            throw new TypeError("int() argument must be a string or a number, not '" + TypeName(o) + "'");
        }

        public static double ToFloat(object o)
        {
            if (Kind(o) > 0) return ToDouble(o);
            if (o is string s)
            {
                string t = s.Trim().ToLowerInvariant();
                double d;
                if (t == "inf" || t == "+inf" || t == "infinity") return double.PositiveInfinity;
                if (t == "-inf" || t == "-infinity") return double.NegativeInfinity;
                if (t == "nan") return double.NaN;
                if (double.TryParse(t, NumberStyles.Float, inv, out d)) return d;
                throw new ValueError("could not convert string to float: " + Repr(s));
            }
            throw new TypeError("float() argument must be a string or a number, not '" + TypeName(o) + "'");
        }

        public static object Abs(object o)
        {
            int k = Kind(o);
            if (k == 2) return Math.Abs(ToDouble(o));
            if (k == 1) return Norm(Math.Abs(ToLong(o)));
            throw new TypeError("bad operand type for abs(): '" + TypeName(o) + "'");
        }

        // ---- operators ----

        public static object Unary(string op, object a)
        {
            int k = Kind(a);
            if (k == 2) return op == "-" ? -ToDouble(a) : ToDouble(a);
            if (k == 1) return op == "-" ? Norm(-ToLong(a)) : Norm(ToLong(a));
            throw new TypeError("bad operand type for unary " + op + ": '" + TypeName(a) + "'");
        }

        public static object Binary(string op, object a, object b)
        {
            int ka = Kind(a), kb = Kind(b);
            if (ka > 0 && kb > 0)
            {
                if (ka == 2 || kb == 2 || op == "/") return Real(op, ToDouble(a), ToDouble(b));
                try { return Integer(op, ToLong(a), ToLong(b)); }
                catch (OverflowException) { throw new OverflowError("integer result too large"); }
            }
            if (op == "+" && a is string s)
            {
                if (b is string t) return s + t;
                throw new TypeError("can only concatenate str (not \"" + TypeName(b) + "\") to str");
            }
            if (op == "+" && a is IList x && b is IList y)
            {
                List<object> r = new List<object>();
                foreach (object o in x) r.Add(o);
                foreach (object o in y) r.Add(o);
                return r;
            }
            if (op == "*" && (kb == 1 && (a is string || a is IList) || ka == 1 && (b is string || b is IList)))
                return kb == 1 ? Repeat(a, ToLong(b)) : Repeat(b, ToLong(a));
            throw new TypeError("unsupported operand type(s) for " + op + ": '" + TypeName(a) + "' and '" + TypeName(b) + "'");
        }

        static object Repeat(object seq, long n)
        {
            if (seq is string s)
            {
                StringBuilder sb = new StringBuilder();
                for (long i = 0; i < n; i++) sb.Append(s);
                return sb.ToString();
            }
            List<object> r = new List<object>();
            for (long i = 0; i < n; i++) foreach (object o in (IList)seq) r.Add(o);
            return r;
        }

        static object Real(string op, double x, double y)
        {
            switch (op)
            {
                case "+": return x + y;
                case "-": return x - y;
                case "*": return x * y;
                case "/":
                    if (y == 0) throw new ZeroDivisionError("division by zero");
                    return x / y;
                case "//":
                    if (y == 0) throw new ZeroDivisionError("float floor division by zero");
                    return Math.Floor(x / y);
                case "%":
                {
                    if (y == 0) throw new ZeroDivisionError("float modulo");
                    double m = x % y;
                    return m != 0 && (m < 0) != (y < 0) ? m + y : m;
                }
                default:
                    if (x == 0 && y < 0) throw new ZeroDivisionError("0.0 cannot be raised to a negative power");
                    return Math.Pow(x, y);
            }
        }

        static object Integer(string op, long x, long y)
        {
            checked
            {
                switch (op)
                {
                    case "+": return Norm(x + y);
                    case "-": return Norm(x - y);
                    case "*": return Norm(x * y);
                    case "//":
                    case "%":
                    {
                        if (y == 0) throw new ZeroDivisionError("integer division or modulo by zero");
                        long q = x / y, m = x % y;
                        if (m != 0 && (m < 0) != (y < 0)) { q--; m += y; }
                        return Norm(op == "//" ? q : m);
                    }
                    default:
                    {
                        if (y < 0) return Real(op, x, y);
                        long r = 1;
                        for (long e = y; e > 0; e >>= 1)
                        {
                            if ((e & 1) == 1) r *= x;
                            if (e > 1) x *= x;
                        }
                        return Norm(r);
                    }
                }
            }
        }

        public static bool Equal(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            int ka = Kind(a), kb = Kind(b);
            if (ka > 0 && kb > 0) return ka == 2 || kb == 2 ? ToDouble(a) == ToDouble(b) : ToLong(a) == ToLong(b);
            if (a is string s) return b is string t && s == t;
            if (a is IList x && b is IList y)
            {
                if (x.Count != y.Count) return false;
                for (int i = 0; i < x.Count; i++) if (!Equal(x[i], y[i])) return false;
                return true;
            }
            return a.Equals(b);
        }

        // < <= > >= == != between numbers of any kind, or between strings
        public static bool Compare(string op, object a, object b)
        {
            if (op == "==") return Equal(a, b);
            if (op == "!=") return !Equal(a, b);
            int ka = Kind(a), kb = Kind(b);
            if (ka > 0 && kb > 0 && (ka == 2 || kb == 2))
            {
                double x = ToDouble(a), y = ToDouble(b);
                return op == "<" ? x < y : op == "<=" ? x <= y : op == ">" ? x > y : x >= y;
            }
            int c;
            if (ka > 0 && kb > 0) c = ToLong(a).CompareTo(ToLong(b));
            else if (a is string s && b is string t) c = string.CompareOrdinal(s, t);
            else throw new TypeError("'" + op + "' not supported between instances of '" + TypeName(a) + "' and '" + TypeName(b) + "'");
            return op == "<" ? c < 0 : op == "<=" ? c <= 0 : op == ">" ? c > 0 : c >= 0;
        }

        // ---- sequences ----

        public static int Len(object o)
        {
            if (o is string s) return s.Length;
            if (o is ICollection c) return c.Count;
            if (o is RangeValue r) return r.Count;
            throw new TypeError("object of type '" + TypeName(o) + "' has no len()");
        }

        static int Position(object i, int count, string what)
        {
            if (Kind(i) != 1) throw new TypeError(what + " indices must be integers, not '" + TypeName(i) + "'");
            long k = ToLong(i);
            if (k < 0) k += count;
            if (k < 0 || k >= count) throw new IndexError(what + " index out of range");
            return (int)k;
        }

        public static object GetItem(object c, object i)
        {
            if (c is string s) return s[Position(i, s.Length, "string")].ToString();
            if (c is IList l) return FromNet(l[Position(i, l.Count, "list")]);
            if (c is RangeValue r) return r.Get(Position(i, r.Count, "range object"));
            throw new TypeError("'" + TypeName(c) + "' object is not subscriptable");
        }

        public static void SetItem(object c, object i, object v)
        {
            if (c is IList l && !(c is Array)) { l[Position(i, l.Count, "list")] = v; return; }
            throw new TypeError("'" + TypeName(c) + "' object does not support item assignment");
        }

        public static IEnumerable<object> Iterate(object o)
        {
            if (o is string s) return Chars(s);
            if (o is IList l) return Items(l);
            if (o is RangeValue r) return Items(r);
            throw new TypeError("'" + TypeName(o) + "' object is not iterable");
        }

        static IEnumerable<object> Chars(string s) { foreach (char c in s) yield return c.ToString(); }
        static IEnumerable<object> Items(IList l) { for (int i = 0; i < l.Count; i++) yield return FromNet(l[i]); }
        static IEnumerable<object> Items(RangeValue r) { for (int i = 0; i < r.Count; i++) yield return r.Get(i); }
    }
}
