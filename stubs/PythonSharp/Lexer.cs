// Stand-in for the project's PythonSharp fork (a small Python interpreter run as a Unity coroutine); the fork is not available here.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PythonSharp.Exceptions;
using PythonSharp.Parsing.Tree;

namespace PythonSharp.Parsing.Tree
{
    internal enum TK { Name, Number, String, Op, Newline, Indent, Dedent, End }

    internal sealed class Token
    {
        public TK Kind;
        public string Text;
        public object Value;
        public int Line;

        public bool Is(string s) { return (Kind == TK.Op || Kind == TK.Name) && Text == s; }
    }
}

namespace PythonSharp.Compiler
{
    // The tokenizer is part of Parser so that every syntax error is thrown from inside PythonSharp.Compiler.Parser.
    public partial class Parser
    {
        static readonly string[] ops3 = { "**=", "//=" };
        static readonly string[] ops2 = { "**", "//", "==", "!=", "<=", ">=", "+=", "-=", "*=", "/=", "%=" };
        const string ops1 = "+-*/%<>=()[],:.;";

        static bool Digit(char c) { return c >= '0' && c <= '9'; }
        static bool Blank(char c) { return c == ' ' || c == '\t' || c == '\f' || c == '\r'; }
        static bool Word(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

        SyntaxError Err(string message, int line) { return new SyntaxError(message, line); }
        SyntaxError IndentErr(string message, int line) { return new IndentationError(message, line); }

        // Splits the text into tokens. Indentation becomes Indent/Dedent tokens; blank and comment lines are skipped;
        // inside brackets newlines are ignored.
        List<Token> Tokenize()
        {
            List<Token> r = new List<Token>();
            List<string> indents = new List<string> { "" };
            Stack<Token> brackets = new Stack<Token>();
            int i = 0, n = text.Length, line = 1;
            bool linestart = true, content = false;
            while (i < n)
            {
                if (linestart)
                {
                    linestart = false;
                    if (brackets.Count > 0) continue;
                    int s = i;
                    while (i < n && (text[i] == ' ' || text[i] == '\t' || text[i] == '\f')) i++;
                    int k = i;
                    while (k < n && Blank(text[k])) k++;
                    if (k < n && text[k] != '\n' && text[k] != '#') Indent(r, indents, text.Substring(s, i - s), line);
                    continue;
                }
                char c = text[i];
                if (c == '\n')
                {
                    if (content && brackets.Count == 0) { r.Add(new Token { Kind = TK.Newline, Line = line }); content = false; }
                    line++; i++; linestart = true;
                    continue;
                }
                if (Blank(c)) { i++; continue; }
                if (c == '#') { while (i < n && text[i] != '\n') i++; continue; }
                if (c == '\\')
                {
                    int k = i + 1;
                    if (k < n && text[k] == '\r') k++;
                    if (k >= n) { i = n; continue; }
                    if (text[k] != '\n') throw Err("unexpected character after line continuation character", line);
                    i = k + 1; line++;
                    continue;
                }
                content = true;
                int start = i;
                if (Digit(c) || (c == '.' && i + 1 < n && Digit(text[i + 1])))
                {
                    r.Add(Number(ref i, line));
                    continue;
                }
                if (Word(c))
                {
                    while (i < n && Word(text[i])) i++;
                    r.Add(new Token { Kind = TK.Name, Text = text.Substring(start, i - start), Line = line });
                    continue;
                }
                if (c == '"' || c == '\'')
                {
                    r.Add(String(ref i, line));
                    continue;
                }
                string op = null;
                foreach (string o in ops3) if (string.CompareOrdinal(text, i, o, 0, 3) == 0) op = o;
                if (op == null) foreach (string o in ops2) if (string.CompareOrdinal(text, i, o, 0, 2) == 0) op = o;
                if (op == null && ops1.IndexOf(c) >= 0) op = c.ToString();
                if (op == null) throw Err("invalid character '" + c + "'", line);
                Token t = new Token { Kind = TK.Op, Text = op, Line = line };
                if (op == "(" || op == "[") brackets.Push(t);
                if (op == ")" || op == "]")
                {
                    if (brackets.Count == 0) throw Err("unmatched '" + op + "'", line);
                    string open = brackets.Pop().Text;
                    if ((open == "(") != (op == ")"))
                        throw Err("closing parenthesis '" + op + "' does not match opening parenthesis '" + open + "'", line);
                }
                r.Add(t);
                i += op.Length;
            }
            if (brackets.Count > 0) throw Err("'" + brackets.Peek().Text + "' was never closed", brackets.Peek().Line);
            if (content) r.Add(new Token { Kind = TK.Newline, Line = line });
            for (int k = 1; k < indents.Count; k++) r.Add(new Token { Kind = TK.Dedent, Line = line });
            r.Add(new Token { Kind = TK.End, Line = line });
            return r;
        }

        // Tabs or spaces, consistent per block: a deeper line extends the indentation of its block.
        void Indent(List<Token> r, List<string> indents, string ind, int line)
        {
            string top = indents[indents.Count - 1];
            if (ind == top) return;
            if (ind.StartsWith(top))
            {
                indents.Add(ind);
                r.Add(new Token { Kind = TK.Indent, Line = line });
                return;
            }
            if (!indents.Contains(ind))
                throw IndentErr(top.StartsWith(ind) ? "unindent does not match any outer indentation level"
                    : "inconsistent use of tabs and spaces in indentation", line);
            while (indents[indents.Count - 1] != ind)
            {
                indents.RemoveAt(indents.Count - 1);
                r.Add(new Token { Kind = TK.Dedent, Line = line });
            }
        }

        // 12, 1.5, .5, 1e3. A word that starts with digits but is no number (a device module named "3dbot") is a name.
        Token Number(ref int i, int line)
        {
            int s = i, n = text.Length;
            bool real = false;
            while (i < n && Digit(text[i])) i++;
            if (i < n && text[i] == '.') { real = true; i++; while (i < n && Digit(text[i])) i++; }
            if (i < n && (text[i] == 'e' || text[i] == 'E'))
            {
                int k = i + 1;
                if (k < n && (text[k] == '+' || text[k] == '-')) k++;
                if (k < n && Digit(text[k])) { real = true; i = k; while (i < n && Digit(text[i])) i++; }
            }
            if (i < n && Word(text[i]))
            {
                if (text.IndexOf('.', s, i - s) >= 0) throw Err("invalid decimal literal", line);
                while (i < n && Word(text[i])) i++;
                return new Token { Kind = TK.Name, Text = text.Substring(s, i - s), Line = line };
            }
            string num = text.Substring(s, i - s);
            object v;
            int iv;
            long lv;
            if (real) v = double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
            else if (int.TryParse(num, NumberStyles.None, CultureInfo.InvariantCulture, out iv)) v = iv;
            else if (long.TryParse(num, NumberStyles.None, CultureInfo.InvariantCulture, out lv)) v = lv;
            else v = double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
            return new Token { Kind = TK.Number, Text = num, Value = v, Line = line };
        }

        // '...' or "..." with the escapes \n \t \r \0 \\ \' \"; other backslashes stay as they are.
        Token String(ref int i, int line)
        {
            int s = i, n = text.Length;
            char q = text[i++];
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (i >= n || text[i] == '\n') throw Err("unterminated string literal", line);
                char d = text[i++];
                if (d == q) break;
                if (d != '\\' || i >= n) { sb.Append(d); continue; }
                char e = text[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case '0': sb.Append('\0'); break;
                    case '\\': case '\'': case '"': sb.Append(e); break;
                    case '\n': throw Err("unterminated string literal", line);
                    default: sb.Append('\\').Append(e); break;
                }
            }
            return new Token { Kind = TK.String, Text = text.Substring(s, i - s), Value = sb.ToString(), Line = line };
        }
    }
}
