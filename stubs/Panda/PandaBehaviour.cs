// Working replacement for Panda BT (Panda): the component that runs a behaviour-tree script, and the script's nodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Panda
{
    /// <summary>Ticks its tree each Update while enabled, from the root again after it ends or on disable. Has the tasks Wait, Succeed, Fail.</summary>
    public class PandaBehaviour : MonoBehaviour
    {
        public class WaitFloatInfo
        {
            public float elapsedTime;
        }

        public TextAsset[] scripts;

        // Serialized so that Instantiate copies run the same tree.
        [SerializeField]
        string source;

        Node root;
        List<Node> unbound;

        /// <summary>Runs this script instead of scripts; a syntax error throws FormatException naming the line.</summary>
        public void Compile(string source)
        {
            Load(("source", source));
            this.source = source;
        }

        public void Tick()
        {
            if (root == null) Load(source != null ? new[] { ("source", source) } : scripts?.Where(s => s != null).Select(s => (s.name, s.text)).ToArray());
            if (root == null) return;
            unbound?.ForEach(n => n.Bind(this));
            unbound = null;
            root.Tick();
        }

        void Load(params (string name, string text)[] texts)
        {
            if (texts?.Length > 0) (root, unbound) = Node.Parse(texts);
        }

        /// <summary>
        /// Ticks only from Update here, while Panda's PandaBehaviour can tick in Update,
        /// LateUpdate, FixedUpdate or manually through its tickOn setting.
        /// </summary>
        void Update() => Tick();

        void OnDisable()
        {
            if (root != null) root.running = false;
        }

        [Task]
        void Wait(float duration)
        {
            Task t = Task.current;
            WaitFloatInfo w = t.item as WaitFloatInfo ?? (WaitFloatInfo)(t.item = new WaitFloatInfo());
            w.elapsedTime = t.isStarting ? 0f : w.elapsedTime + Time.deltaTime;
            if (w.elapsedTime >= duration) t.Succeed();
        }

        [Task]
        bool Succeed() => true;

        [Task]
        bool Fail() => false;
    }

    /// <summary>A tree node; kind is a keyword or a task's name. Tick gives null while running.</summary>
    internal sealed class Node
    {
        static readonly Regex Token = new(@"//.*|""[^""]*""|[-+]?\.?\d(?:[eE][-+]|[\w.])*|\w+|\S");

        internal bool running;
        string kind, name, where;
        int max, times, i;
        object[] args;
        Func<object> call;
        readonly Task task = new();
        readonly List<Node> kids = new();

        internal bool? Tick()
        {
            if (!running)
            {
                i = 0;
                kids.ForEach(k => k.running = false);
                task.isStarting = true;
                task.status = null;
            }
            bool? s = Step();
            running = s == null;
            return s;
        }

        bool? Step()
        {
            // Only tree, not, while, repeat, sequence and fallback are handled. Panda's parallel,
            // race, random and mute fall through to the task branch, so Bind looks for a [Task]
            // with that name and throws when there is none.
            switch (kind)
            {
                case "tree":
                    return kids[0].Tick();
                case "not":
                    return !kids[0].Tick();
                case "while":
                    return kids[0].Tick() == false ? false : kids[1].Tick();
                case "repeat":
                    bool? r = kids[0].Tick();
                    return r != true ? r : ++i == times ? true : null;
                case "sequence":
                case "fallback":
                    for (bool goOn = kind == "sequence"; i < kids.Count; i++)
                    {
                        bool? s = kids[i].Tick();
                        if (s != goOn) return s;
                    }
                    return kind == "sequence";
            }
            Task outer = Task.current;
            Task.current = task;
            try
            {
                return call() as bool? ?? task.status;
            }
            finally
            {
                task.isStarting = false;
                Task.current = outer;
            }
        }

        /// <summary>Binds to the first [Task] member of this name and arity on the host's components.</summary>
        internal void Bind(Component host)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (MonoBehaviour mb in host.GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MemberInfo m in t.GetMember(name, any))
                    {
                        MethodInfo f = (m as PropertyInfo)?.GetMethod ?? m as MethodInfo;
                        ParameterInfo[] ps = f?.GetParameters() ?? [];
                        if (!m.IsDefined(typeof(TaskAttribute), true) || ps.Length != args.Length) continue;
                        object[] a = ps.Select((p, k) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, (string)args[k])
                            : Convert.ChangeType(args[k], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                        call = f == null ? () => ((FieldInfo)m).GetValue(mb) : () => f.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, a, null);
                        return;
                    }
                }
            }
            throw new InvalidOperationException($"Panda {where}: no [Task] {name} taking {args.Length} argument(s)");
        }

        /// <summary>Gives tree "Root" (else the first) and the task nodes. A line's nodes nest left to right.</summary>
        internal static (Node root, List<Node> tasks) Parse((string name, string text)[] scripts)
        {
            List<Node> trees = new(), all = new();
            List<(int indent, List<Node> nodes)> open = new();
            foreach ((string line, string where) in scripts.SelectMany(s => s.text.Replace("\t", "    ").Split('\n').Select((l, k) => (l, $"script '{s.name}' line {k + 1}"))))
            {
                string[] tk = Token.Matches(line).Select(m => m.Value).TakeWhile(t => !t.StartsWith("//")).ToArray();
                if (tk.Length == 0) continue;
                int indent = line.Length - line.TrimStart().Length;
                open.RemoveAll(o => o.indent >= indent);
                List<Node> nodes = new();
                for (int p = 0; p < tk.Length;)
                {
                    string w = tk[p++];
                    if (!IsWord(w)) throw Error(where, $"unexpected '{w}'");
                    List<object> args = new();
                    if (p < tk.Length && tk[p] == "(")
                    {
                        int close = Array.IndexOf(tk, ")", p);
                        if (close < 0) throw Error(where, "missing ')'");
                        for (int k = p + 1; k < close; k += 2) args.Add(k + 1 < close && tk[k + 1] != "," ? throw Error(where, "expected ','") : Value(tk[k], where));
                        p = close + 1;
                    }
                    else if ((w == "tree" || w == "repeat") && p < tk.Length && !IsWord(tk[p]))
                    {
                        args.Add(Value(tk[p++], where));
                    }
                    List<Node> up = nodes.Count > 0 ? nodes : open.LastOrDefault().nodes;
                    Node n = new()
                    {
                        kind = w, name = w, where = where, args = args.ToArray(),
                        max = w switch { "sequence" or "fallback" => int.MaxValue, "while" => 2, "not" or "repeat" => 1, "tree" => up == null ? 1 : 0, _ => 0 }
                    };
                    if (w == "tree")
                    {
                        n.name = args.FirstOrDefault() as string ?? throw Error(where, "tree needs a \"name\"");
                        if (up == null) trees.Add(trees.Exists(t => t.name == n.name) ? throw Error(where, $"tree \"{n.name}\" is defined twice") : n);
                    }
                    else if (w == "repeat" && args.Count > 0)
                    {
                        n.times = args[0] is double d && d >= 1 && d % 1 == 0 ? (int)d : throw Error(where, "repeat needs a whole count");
                    }
                    if (up != null) (up.LastOrDefault(x => x.kids.Count < x.max) ?? throw Error(where, $"nothing before '{w}' takes it")).kids.Add(n);
                    else if (w != "tree") throw Error(where, "expected tree \"Name\"");
                    nodes.Add(n);
                }
                all.AddRange(nodes);
                open.Add((indent, nodes));
            }
            Node few = all.Find(n => n.kids.Count < (n.max > 2 ? 1 : n.max));
            if (few != null) throw Error(few.where, $"'{few.kind}' lacks a child");
            foreach (Node c in all.Where(n => n.kind == "tree" && n.max == 0))
            {
                c.kids.Add(trees.Find(t => t.name == c.name) ?? throw Error(c.where, $"tree \"{c.name}\" is not defined"));
            }
            Node root = trees.Find(t => t.name == "Root") ?? trees.FirstOrDefault() ?? throw new FormatException("Panda: no tree defined");
            return (root, all.FindAll(n => n.max == 0 && n.kind != "tree"));
        }

        static bool IsWord(string t) => char.IsLetter(t[0]) || t[0] == '_';

        static object Value(string t, string where)
        {
            if (t.Length > 1 && t[0] == '"') return t[1..^1];
            if (t == "true" || t == "false") return t == "true";
            if (double.TryParse(t.TrimEnd('f', 'F'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            throw Error(where, $"bad argument '{t}'");
        }

        static FormatException Error(string where, string message) => new FormatException($"Panda {where}: {message}");
    }
}
