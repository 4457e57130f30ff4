// Working replacement for Panda BT (Panda): parses the plain-text tree scripts and runs their nodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

namespace Panda
{
    /// <summary>
    /// A node of a compiled tree. A node that is not Running starts afresh when ticked; composites
    /// reset a child right before starting it, so a restarted subtree begins at its first child
    /// and its task leaves see isStarting again.
    /// </summary>
    internal abstract class BTNode
    {
        public int line;
        public string script;
        public Status status = Status.Ready;
        public readonly List<BTNode> children = new List<BTNode>();

        /// <summary>-1: any number.</summary>
        public virtual int MaxChildren
        {
            get { return 0; }
        }

        public virtual int MinChildren
        {
            get { return MaxChildren < 0 ? 1 : MaxChildren; }
        }

        public abstract string Label { get; }

        public bool AcceptsChild
        {
            get { return MaxChildren < 0 || children.Count < MaxChildren; }
        }

        public void Reset()
        {
            status = Status.Ready;
        }

        public Status Tick()
        {
            if (status != Status.Running)
            {
                OnStart();
            }
            status = OnTick();
            return status;
        }

        protected virtual void OnStart()
        {
        }

        protected abstract Status OnTick();

        public string Where
        {
            get { return "Panda script '" + script + "' line " + line; }
        }
    }

    internal sealed class TreeDefNode : BTNode
    {
        public string name;

        public override int MaxChildren
        {
            get { return 1; }
        }

        public override string Label
        {
            get { return "tree \"" + name + "\""; }
        }

        protected override void OnStart()
        {
            children[0].Reset();
        }

        protected override Status OnTick()
        {
            return children[0].Tick();
        }
    }

    internal sealed class TreeRefNode : BTNode
    {
        public string name;
        public TreeDefNode target;

        public override string Label
        {
            get { return "tree \"" + name + "\""; }
        }

        protected override void OnStart()
        {
            target.Reset();
        }

        protected override Status OnTick()
        {
            return target.Tick();
        }
    }

    internal sealed class SequenceNode : BTNode
    {
        int index;
        readonly bool isFallback;

        public SequenceNode(bool fallback)
        {
            isFallback = fallback;
        }

        public override int MaxChildren
        {
            get { return -1; }
        }

        public override string Label
        {
            get { return isFallback ? "fallback" : "sequence"; }
        }

        protected override void OnStart()
        {
            index = 0;
            children[0].Reset();
        }

        protected override Status OnTick()
        {
            // A sequence goes on after a success and stops at a failure; a fallback the reverse.
            Status goOn = isFallback ? Status.Failed : Status.Succeeded;
            while (true)
            {
                Status s = children[index].Tick();
                if (s == Status.Running) return Status.Running;
                if (s != goOn) return s;
                index++;
                if (index >= children.Count) return goOn;
                children[index].Reset();
            }
        }
    }

    internal sealed class ParallelNode : BTNode
    {
        public override int MaxChildren
        {
            get { return -1; }
        }

        public override string Label
        {
            get { return "parallel"; }
        }

        protected override void OnStart()
        {
            foreach (BTNode child in children) child.Reset();
        }

        protected override Status OnTick()
        {
            bool allDone = true;
            foreach (BTNode child in children)
            {
                if (child.status == Status.Succeeded) continue;
                Status s = child.Tick();
                if (s == Status.Failed) return Status.Failed;
                if (s == Status.Running) allDone = false;
            }
            return allDone ? Status.Succeeded : Status.Running;
        }
    }

    internal sealed class RepeatNode : BTNode
    {
        /// <summary>0: forever.</summary>
        public int times;
        int done;

        public override int MaxChildren
        {
            get { return 1; }
        }

        public override string Label
        {
            get { return times > 0 ? "repeat " + times : "repeat"; }
        }

        protected override void OnStart()
        {
            done = 0;
            children[0].Reset();
        }

        protected override Status OnTick()
        {
            // The child restarts on the next tick after each success; a failure ends the repeat.
            Status s = children[0].Tick();
            if (s != Status.Succeeded) return s;
            done++;
            if (times > 0 && done >= times) return Status.Succeeded;
            children[0].Reset();
            return Status.Running;
        }
    }

    internal sealed class NotNode : BTNode
    {
        public override int MaxChildren
        {
            get { return 1; }
        }

        public override string Label
        {
            get { return "not"; }
        }

        protected override void OnStart()
        {
            children[0].Reset();
        }

        protected override Status OnTick()
        {
            Status s = children[0].Tick();
            if (s == Status.Succeeded) return Status.Failed;
            if (s == Status.Failed) return Status.Succeeded;
            return s;
        }
    }

    internal sealed class WhileNode : BTNode
    {
        public override int MaxChildren
        {
            get { return 2; }
        }

        public override string Label
        {
            get { return "while"; }
        }

        protected override void OnStart()
        {
            children[0].Reset();
            children[1].Reset();
        }

        protected override Status OnTick()
        {
            // The condition is checked again every tick (a finished condition restarts); the
            // action runs while it has not failed, and the while ends as the action ends.
            Status c = children[0].Tick();
            if (c == Status.Failed) return Status.Failed;
            return children[1].Tick();
        }
    }

    internal sealed class TaskNode : BTNode
    {
        public string name;
        public object[] args;
        public bool[] argIsInteger;
        public readonly Task task = new Task();

        object target;
        MethodInfo method;
        FieldInfo field;
        PropertyInfo property;
        object[] callArgs;

        public override string Label
        {
            get
            {
                if (args.Length == 0) return name;
                StringBuilder sb = new StringBuilder(name).Append('(');
                for (int i = 0; i < args.Length; i++)
                {
                    if (i > 0) sb.Append(", ");
                    if (args[i] is string) sb.Append('"').Append(args[i]).Append('"');
                    else sb.Append(Convert.ToString(args[i], CultureInfo.InvariantCulture));
                }
                return sb.Append(')').ToString();
            }
        }

        protected override void OnStart()
        {
            task.isStarting = true;
            task.status = Status.Ready;
        }

        protected override Status OnTick()
        {
            Task previous = Task.current;
            Task.current = task;
            try
            {
                if (field != null) return ToStatus((bool)field.GetValue(target));
                if (property != null) return ToStatus((bool)property.GetValue(target, null));
                task.status = Status.Running;
                object result;
                try
                {
                    result = method.Invoke(target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                    throw;
                }
                if (method.ReturnType == typeof(bool)) return ToStatus((bool)result);
                return task.status == Status.Ready ? Status.Running : task.status;
            }
            finally
            {
                task.isStarting = false;
                Task.current = previous;
            }
        }

        static Status ToStatus(bool b)
        {
            return b ? Status.Succeeded : Status.Failed;
        }

        /// <summary>
        /// Finds the one [Task] member named <see cref="name"/> that takes these arguments among
        /// the given components (their own and inherited members, any access).
        /// </summary>
        public void Bind(IList<MonoBehaviour> components)
        {
            target = null;
            method = null;
            field = null;
            property = null;
            int found = 0;
            List<string> near = new List<string>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                                       | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (MonoBehaviour component in components)
            {
                if (component == null) continue;
                for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (MemberInfo member in type.GetMember(name, flags))
                    {
                        if (!member.IsDefined(typeof(TaskAttribute), true)) continue;
                        near.Add(type.Name + "." + member.Name);
                        if (member is MethodInfo m)
                        {
                            if (m.ReturnType != typeof(bool) && m.ReturnType != typeof(void)) continue;
                            object[] converted;
                            if (!TryConvertArgs(m.GetParameters(), out converted)) continue;
                            // A virtual method overridden further down is the same task.
                            if (method != null && m.GetBaseDefinition() == method.GetBaseDefinition() && ReferenceEquals(target, component)) continue;
                            found++;
                            method = m;
                            callArgs = converted;
                            target = m.IsStatic ? null : component;
                        }
                        else if (member is FieldInfo f && f.FieldType == typeof(bool) && args.Length == 0)
                        {
                            found++;
                            field = f;
                            target = f.IsStatic ? null : component;
                        }
                        else if (member is PropertyInfo p && p.PropertyType == typeof(bool) && p.CanRead && args.Length == 0)
                        {
                            found++;
                            property = p;
                            target = component;
                        }
                    }
                }
            }
            if (found == 1) return;
            if (found > 1)
            {
                throw new InvalidOperationException(Where + ": task '" + Label + "' is ambiguous: " + string.Join(", ", near));
            }
            string hint = near.Count == 0 ? "no [Task] member of that name on the object"
                                          : "found " + string.Join(", ", near) + " but the arguments or return type don't fit";
            throw new InvalidOperationException(Where + ": cannot bind task '" + Label + "': " + hint);
        }

        bool TryConvertArgs(ParameterInfo[] parameters, out object[] converted)
        {
            converted = null;
            if (parameters.Length != args.Length) return false;
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = parameters[i].ParameterType;
                object a = args[i];
                if (a is double d)
                {
                    if (pt == typeof(float)) result[i] = (float)d;
                    else if (pt == typeof(double)) result[i] = d;
                    else if (pt == typeof(int) && argIsInteger[i]) result[i] = (int)d;
                    else if (pt == typeof(long) && argIsInteger[i]) result[i] = (long)d;
                    else return false;
                }
                else if (a is bool b)
                {
                    if (pt != typeof(bool)) return false;
                    result[i] = b;
                }
                else if (a is string s)
                {
                    if (pt == typeof(string)) result[i] = s;
                    else if (pt.IsEnum && Enum.IsDefined(pt, s)) result[i] = Enum.Parse(pt, s);
                    else return false;
                }
                else
                {
                    return false;
                }
            }
            converted = result;
            return true;
        }
    }

    /// <summary>
    /// The compiled trees of one or more scripts. The tree named "Root" is the entry point, or the
    /// first tree when none is named so.
    /// </summary>
    internal sealed class BTProgram
    {
        public readonly List<TreeDefNode> trees = new List<TreeDefNode>();
        readonly List<TaskNode> tasks = new List<TaskNode>();
        readonly List<TreeRefNode> refs = new List<TreeRefNode>();
        public TreeDefNode root;

        public static BTProgram Parse(IList<string> sources, IList<string> names)
        {
            BTProgram program = new BTProgram();
            for (int i = 0; i < sources.Count; i++)
            {
                program.ParseScript(sources[i] ?? string.Empty, names[i]);
            }
            if (program.trees.Count == 0)
            {
                throw new FormatException("Panda script: no tree defined");
            }
            program.root = program.trees.Find(t => t.name == "Root") ?? program.trees[0];
            program.Link();
            return program;
        }

        public void Bind(IList<MonoBehaviour> components)
        {
            foreach (TaskNode t in tasks) t.Bind(components);
        }

        public void Tick()
        {
            // A finished root starts over from its first node on this tick.
            root.Tick();
        }

        public void Restart()
        {
            root.Reset();
        }

        void Link()
        {
            foreach (TreeRefNode r in refs)
            {
                r.target = trees.Find(t => t.name == r.name);
                if (r.target == null)
                {
                    throw new FormatException(r.Where + ": tree \"" + r.name + "\" is not defined");
                }
            }
            // A tree that runs itself (directly or through others) is refused.
            foreach (TreeDefNode t in trees)
            {
                CheckCycle(t, new List<TreeDefNode>());
            }
        }

        static void CheckCycle(BTNode node, List<TreeDefNode> path)
        {
            TreeDefNode def = node as TreeDefNode;
            if (def != null)
            {
                if (path.Contains(def))
                {
                    throw new FormatException(def.Where + ": tree \"" + def.name + "\" calls itself");
                }
                path.Add(def);
            }
            TreeRefNode r = node as TreeRefNode;
            if (r != null) CheckCycle(r.target, path);
            foreach (BTNode child in node.children) CheckCycle(child, path);
            if (def != null) path.Remove(def);
        }

        sealed class LineNodes
        {
            public int indent;
            public List<BTNode> nodes;
        }

        void ParseScript(string source, string scriptName)
        {
            string[] lines = source.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            List<LineNodes> stack = new List<LineNodes>();
            List<BTNode> all = new List<BTNode>();
            for (int i = 0; i < lines.Length; i++)
            {
                int lineNo = i + 1;
                string where = "Panda script '" + scriptName + "' line " + lineNo;
                List<Token> tokens = Tokenize(lines[i], where);
                if (tokens.Count == 0) continue;
                int indent = Indent(lines[i]);
                while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                bool topLevel = stack.Count == 0;
                List<BTNode> nodes = ParseNodes(tokens, topLevel, where, lineNo, scriptName);
                if (topLevel)
                {
                    TreeDefNode def = nodes[0] as TreeDefNode;
                    if (def == null)
                    {
                        throw new FormatException(where + ": expected a tree definition (tree \"Name\") at the outer level, got '" + nodes[0].Label + "'");
                    }
                    if (trees.Exists(t => t.name == def.name))
                    {
                        throw new FormatException(where + ": tree \"" + def.name + "\" is defined twice");
                    }
                    trees.Add(def);
                }
                else
                {
                    List<BTNode> parentLine = stack[stack.Count - 1].nodes;
                    BTNode parent = LastAccepting(parentLine, parentLine.Count);
                    if (parent == null)
                    {
                        throw new FormatException(where + ": '" + nodes[0].Label + "' is indented under '"
                                                  + parentLine[parentLine.Count - 1].Label + "', which takes no more children");
                    }
                    parent.children.Add(nodes[0]);
                }
                // Nodes after the first on a line are children of the nearest node before them
                // (on the same line) that still takes children: "repeat not Foo" or "while Cond".
                for (int k = 1; k < nodes.Count; k++)
                {
                    BTNode parent = LastAccepting(nodes, k);
                    if (parent == null)
                    {
                        throw new FormatException(where + ": '" + nodes[k].Label + "' has no node before it on the line that takes a child");
                    }
                    parent.children.Add(nodes[k]);
                }
                all.AddRange(nodes);
                stack.Add(new LineNodes { indent = indent, nodes = nodes });
            }
            foreach (BTNode n in all)
            {
                if (n.children.Count < n.MinChildren)
                {
                    throw new FormatException(n.Where + ": '" + n.Label + "' needs " + (n.MaxChildren < 0 ? "at least " : "")
                                              + n.MinChildren + " child node(s), has " + n.children.Count);
                }
            }
        }

        static BTNode LastAccepting(List<BTNode> nodes, int before)
        {
            for (int j = before - 1; j >= 0; j--)
            {
                if (nodes[j].AcceptsChild) return nodes[j];
            }
            return null;
        }

        static int Indent(string line)
        {
            int width = 0;
            foreach (char c in line)
            {
                if (c == ' ') width++;
                else if (c == '\t') width = (width / 4 + 1) * 4;
                else break;
            }
            return width;
        }

        enum TokenKind
        {
            Word,
            Text,
            Number,
            Open,
            Close,
            Comma
        }

        struct Token
        {
            public TokenKind kind;
            public string text;
            public double number;
            public bool integer;
        }

        static List<Token> Tokenize(string line, string where)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    break;
                }
                else if (c == '(' || c == ')' || c == ',')
                {
                    tokens.Add(new Token { kind = c == '(' ? TokenKind.Open : c == ')' ? TokenKind.Close : TokenKind.Comma, text = c.ToString() });
                    i++;
                }
                else if (c == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) throw new FormatException(where + ": unterminated string");
                    tokens.Add(new Token { kind = TokenKind.Text, text = line.Substring(i + 1, end - i - 1) });
                    i = end + 1;
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '+' || c == '.') && i + 1 < line.Length && (char.IsDigit(line[i + 1]) || line[i + 1] == '.')))
                {
                    int start = i;
                    i++;
                    while (i < line.Length && (char.IsDigit(line[i]) || line[i] == '.' || line[i] == 'e' || line[i] == 'E'
                                               || ((line[i] == '-' || line[i] == '+') && (line[i - 1] == 'e' || line[i - 1] == 'E'))))
                    {
                        i++;
                    }
                    string text = line.Substring(start, i - start);
                    if (i < line.Length && (line[i] == 'f' || line[i] == 'F')) i++;
                    double value;
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        throw new FormatException(where + ": bad number '" + text + "'");
                    }
                    bool integer = text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
                    tokens.Add(new Token { kind = TokenKind.Number, text = text, number = value, integer = integer });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < line.Length && (char.IsLetterOrDigit(line[i]) || line[i] == '_')) i++;
                    tokens.Add(new Token { kind = TokenKind.Word, text = line.Substring(start, i - start) });
                }
                else
                {
                    throw new FormatException(where + ": unexpected character '" + c + "'");
                }
            }
            return tokens;
        }

        List<BTNode> ParseNodes(List<Token> tokens, bool topLevel, string where, int lineNo, string scriptName)
        {
            List<BTNode> nodes = new List<BTNode>();
            int i = 0;
            while (i < tokens.Count)
            {
                Token t = tokens[i];
                if (t.kind != TokenKind.Word)
                {
                    throw new FormatException(where + ": expected a node name, got '" + t.text + "'");
                }
                i++;
                List<Token> args = null;
                if (i < tokens.Count && tokens[i].kind == TokenKind.Open)
                {
                    args = ParseArgs(tokens, ref i, where);
                }
                BTNode node;
                switch (t.text)
                {
                    case "tree":
                    {
                        string name;
                        if (args != null)
                        {
                            if (args.Count != 1 || args[0].kind != TokenKind.Text)
                                throw new FormatException(where + ": tree needs one name in quotes");
                            name = args[0].text;
                        }
                        else if (i < tokens.Count && tokens[i].kind == TokenKind.Text)
                        {
                            name = tokens[i].text;
                            i++;
                        }
                        else
                        {
                            throw new FormatException(where + ": tree needs a name in quotes, as tree \"Name\"");
                        }
                        if (topLevel && nodes.Count == 0)
                        {
                            node = new TreeDefNode { name = name };
                        }
                        else
                        {
                            TreeRefNode r = new TreeRefNode { name = name };
                            refs.Add(r);
                            node = r;
                        }
                        break;
                    }
                    case "sequence":
                    case "fallback":
                    case "parallel":
                    case "not":
                    case "while":
                        if (args != null && args.Count > 0)
                            throw new FormatException(where + ": '" + t.text + "' takes no arguments");
                        if (t.text == "parallel") node = new ParallelNode();
                        else if (t.text == "not") node = new NotNode();
                        else if (t.text == "while") node = new WhileNode();
                        else node = new SequenceNode(t.text == "fallback");
                        break;
                    case "repeat":
                    {
                        RepeatNode r = new RepeatNode();
                        Token? count = null;
                        if (args != null)
                        {
                            if (args.Count > 1) throw new FormatException(where + ": repeat takes at most one count");
                            if (args.Count == 1) count = args[0];
                        }
                        else if (i < tokens.Count && tokens[i].kind == TokenKind.Number)
                        {
                            count = tokens[i];
                            i++;
                        }
                        if (count.HasValue)
                        {
                            if (count.Value.kind != TokenKind.Number || !count.Value.integer || count.Value.number < 1)
                                throw new FormatException(where + ": repeat count must be a whole number of at least 1");
                            r.times = (int)count.Value.number;
                        }
                        node = r;
                        break;
                    }
                    default:
                    {
                        TaskNode task = new TaskNode { name = t.text };
                        int n = args == null ? 0 : args.Count;
                        task.args = new object[n];
                        task.argIsInteger = new bool[n];
                        for (int a = 0; a < n; a++)
                        {
                            Token arg = args[a];
                            if (arg.kind == TokenKind.Number)
                            {
                                task.args[a] = arg.number;
                                task.argIsInteger[a] = arg.integer;
                            }
                            else if (arg.kind == TokenKind.Text) task.args[a] = arg.text;
                            else if (arg.kind == TokenKind.Word && arg.text == "true") task.args[a] = true;
                            else if (arg.kind == TokenKind.Word && arg.text == "false") task.args[a] = false;
                            else throw new FormatException(where + ": argument '" + arg.text + "' of " + t.text + " is not a number, \"text\", true or false");
                        }
                        tasks.Add(task);
                        node = task;
                        break;
                    }
                }
                node.line = lineNo;
                node.script = scriptName;
                nodes.Add(node);
            }
            return nodes;
        }

        static List<Token> ParseArgs(List<Token> tokens, ref int i, string where)
        {
            // tokens[i] is "(".
            List<Token> args = new List<Token>();
            i++;
            if (i < tokens.Count && tokens[i].kind == TokenKind.Close)
            {
                i++;
                return args;
            }
            while (true)
            {
                if (i >= tokens.Count) throw new FormatException(where + ": missing ')'");
                Token a = tokens[i];
                if (a.kind == TokenKind.Open || a.kind == TokenKind.Close || a.kind == TokenKind.Comma)
                {
                    throw new FormatException(where + ": expected an argument, got '" + a.text + "'");
                }
                args.Add(a);
                i++;
                if (i >= tokens.Count) throw new FormatException(where + ": missing ')'");
                if (tokens[i].kind == TokenKind.Close)
                {
                    i++;
                    return args;
                }
                if (tokens[i].kind != TokenKind.Comma)
                {
                    throw new FormatException(where + ": expected ',' or ')', got '" + tokens[i].text + "'");
                }
                i++;
            }
        }
    }
}
