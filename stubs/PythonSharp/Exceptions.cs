// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System;

namespace PythonSharp.Exceptions
{
    // An error of the program. Message reads "<Kind>: <text> at line <n>", e.g. "NameError: name 'x' is not defined
    // at line 3"; the line is added when the error leaves the running program or the parser.
    public class PythonError : Exception
    {
        public int Line { get; set; }

        public PythonError(string message) : base(message) { }

        public override string Message
        {
            get { return GetType().Name + ": " + base.Message + (Line > 0 ? " at line " + Line : ""); }
        }

        // The stack lines as Mono (Unity) writes them, "\r\n  at ...": CoroutineWithData cuts the message there.
        public override string ToString()
        {
            return base.ToString().Replace(System.Environment.NewLine + "   at ", "\r\n  at ");
        }
    }

    public class TypeError : PythonError { public TypeError(string message) : base(message) { } }
    public class NameError : PythonError { public NameError(string message) : base(message) { } }
    public class ValueError : PythonError { public ValueError(string message) : base(message) { } }
    public class IndexError : PythonError { public IndexError(string message) : base(message) { } }
    public class AttributeError : PythonError { public AttributeError(string message) : base(message) { } }
    public class ZeroDivisionError : PythonError { public ZeroDivisionError(string message) : base(message) { } }
    public class OverflowError : PythonError { public OverflowError(string message) : base(message) { } }
    public class RecursionError : PythonError { public RecursionError(string message) : base(message) { } }
    public class ImportError : PythonError { public ImportError(string message) : base(message) { } }
    public class SyntaxError : PythonError { public SyntaxError(string message, int line) : base(message) { Line = line; } }
    public class IndentationError : SyntaxError { public IndentationError(string message, int line) : base(message, line) { } }
}
