// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System.Collections;
using System.Collections.Generic;
using PythonSharp.Commands;
using PythonSharp.Language;
using PythonSharp.Runtime;
using UnityEngine;

namespace PythonSharp
{
    // One program run: the global variables, with the builtins already in them; the host adds its functions.
    public class Machine
    {
        readonly Context context = new Context();

        public Machine() { Builtins.Register(context); }

        public IContext Environment { get { return context; } }
        public Context environment { get { return context; } }
    }
}

namespace PythonSharp.Language
{
    public interface IContext
    {
        bool HasValue(string name);
        object GetValue(string name);
        void SetValue(string name, object value);
    }

    // A function the host offers the program; name is the identifier the program called it under.
    public interface IFunction
    {
        object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments);
    }

    // The global variables of a program: the builtins, the host's functions and the program's own globals.
    public class Context : IContext
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool HasValue(string name) { return values.ContainsKey(name); }
        public object GetValue(string name) { object v; values.TryGetValue(name, out v); return v; }
        public void SetValue(string name, object value) { values[name] = value; }
    }
}

namespace PythonSharp.Commands
{
    public interface ICommand
    {
        // The enumerator runs the program as a coroutine; it yields only null (next frame) and WaitForSeconds.
        IEnumerator Execute(MonoBehaviour MB, IContext context);
    }

    // A compiled program.
    internal sealed class CommandList : ICommand
    {
        readonly List<Stmt> body;

        public CommandList(List<Stmt> body) { this.body = body; }

        public IEnumerator Execute(MonoBehaviour MB, IContext context)
        {
            Interp I = new Interp(MB, context ?? new Machine().Environment);
            return new Runner(I, Block.Run(body, new Frame(I, null, null)));
        }
    }
}

// The fork declares its error types here; the project imports the namespace but uses none of them
// (TypeError is PythonSharp.Exceptions.TypeError and must not be declared here too).
namespace PythonSharp.Error
{
    internal static class Marker { }
}
