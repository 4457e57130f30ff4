// Stand-in for Unity's engine (UnityEngine): EngineHost, the player loop the host drives (object registry, messages, coroutines, Invoke, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Raised after the clocks advanced, before FixedUpdate.</summary>
        public static event Action FrameStarting;
        /// <summary>Raised right after every Update ran.</summary>
        public static event Action Updating;
        /// <summary>Raised right after every LateUpdate ran.</summary>
        public static event Action LateUpdating;
        /// <summary>Raised by Reset once every object is gone.</summary>
        public static event Action Resetting;

        /// <summary>Set by Application.Quit, after OnApplicationQuit was sent.</summary>
        public static bool QuitRequested { get; internal set; }

        // The GameObject a component constructor is running for (AddComponent / Instantiate).
        internal static GameObject s_PendingOwner;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static int s_DeadObjects;
        private static readonly List<Component> s_Tickers = new List<Component>();
        private static int s_DeadTickers;
        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly HashSet<Object> s_DestroyQueued = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private static readonly List<TimedDestroy> s_TimedDestroys = new List<TimedDestroy>();
        private static double s_FixedAccumulator;

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
        }

        private struct TimedDestroy
        {
            public Object target;
            public double due;
        }

        // ===== Host API =====

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Raise(FrameStarting);

            RunPendingStarts();
            float fixedStep = Time.FixedStep;
            s_FixedAccumulator += Time.s_DeltaTime;
            while (fixedStep > 0f && s_FixedAccumulator >= fixedStep - 1E-7)
            {
                s_FixedAccumulator -= fixedStep;
                Time.s_InFixedStep = true;
                try
                {
                    RunTick(Phase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }

            RunPendingStarts();
            RunTick(Phase.Update);
            Raise(Updating);

            RunCoroutines();
            RunInvokes();

            RunTick(Phase.LateUpdate);
            Raise(LateUpdating);

            RunTick(Phase.OnPostRender);

            ProcessDestroys();
            Compact();
        }

        /// <summary>Runs frames of dt seconds until that much unscaled time passed (stops early once quit was requested).</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            if (dt <= 0f)
            {
                return;
            }
            double elapsed = 0.0;
            while (elapsed + dt * 0.5 < seconds)
            {
                if (QuitRequested)
                {
                    return;
                }
                Frame(dt);
                elapsed += dt;
            }
        }

        /// <summary>Destroys every object now, clears all engine state and the clocks, raises Resetting.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 4; pass++)
            {
                List<GameObject> roots = new List<GameObject>();
                foreach (GameObject go in s_Objects)
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                    {
                        roots.Add(go);
                    }
                }
                if (roots.Count == 0)
                {
                    break;
                }
                foreach (GameObject go in roots)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_DeadObjects = 0;
            s_Tickers.Clear();
            s_DeadTickers = 0;
            s_PendingStarts.Clear();
            foreach (Coroutine co in s_Coroutines)
            {
                co.m_Done = true;
            }
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_DestroyQueued.Clear();
            s_TimedDestroys.Clear();
            s_FixedAccumulator = 0.0;
            s_PendingOwner = null;

            Time.Reset();
            Input.Reset();
            Cursor.visible = true;
            Resources.s_Loaded.Clear();
            Random.Reset();

            Raise(Resetting);
            QuitRequested = false;
        }

        // ===== Registry =====

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        /// <summary>Live GameObjects in creation order (objects created meanwhile are not visited).</summary>
        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            int count = s_Objects.Count;
            for (int i = 0; i < count && i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static void RegisterComponent(Component c)
        {
            MessageSet ms = Messages(c.GetType());
            if (ms.Ticks && !c.m_Ticker)
            {
                c.m_Ticker = true;
                s_Tickers.Add(c);
            }
        }

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            GameObject previous = s_PendingOwner;
            s_PendingOwner = owner;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_PendingOwner = previous;
            }
        }

        private static void Compact()
        {
            if (s_DeadObjects > 64 && s_DeadObjects * 2 > s_Objects.Count)
            {
                s_Objects.RemoveAll(go => go.m_Destroyed);
                s_DeadObjects = 0;
            }
            if (s_DeadTickers > 64 && s_DeadTickers * 2 > s_Tickers.Count)
            {
                s_Tickers.RemoveAll(c => c.m_Destroyed);
                s_DeadTickers = 0;
            }
        }

        // ===== Messages =====

        internal sealed class MessageSet
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnPostRender, OnDisable, OnDestroy, OnApplicationQuit;
            public bool Ticks;
        }

        private enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate,
            OnPostRender
        }

        private static readonly Dictionary<Type, MessageSet> s_Messages = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_NamedMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MessageSet Messages(Type type)
        {
            MessageSet ms;
            if (!s_Messages.TryGetValue(type, out ms))
            {
                ms = new MessageSet();
                ms.Awake = FindMessage(type, "Awake");
                ms.OnEnable = FindMessage(type, "OnEnable");
                ms.Start = FindMessage(type, "Start");
                ms.FixedUpdate = FindMessage(type, "FixedUpdate");
                ms.Update = FindMessage(type, "Update");
                ms.LateUpdate = FindMessage(type, "LateUpdate");
                ms.OnPostRender = FindMessage(type, "OnPostRender");
                ms.OnDisable = FindMessage(type, "OnDisable");
                ms.OnDestroy = FindMessage(type, "OnDestroy");
                ms.OnApplicationQuit = FindMessage(type, "OnApplicationQuit");
                ms.Ticks = ms.FixedUpdate != null || ms.Update != null || ms.LateUpdate != null || ms.OnPostRender != null;
                s_Messages[type] = ms;
            }
            return ms;
        }

        /// <summary>The most derived parameterless instance method of that name, any access level.</summary>
        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
            return null;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static MethodInfo FindNamedMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_NamedMethods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_NamedMethods[type] = byName;
            }
            MethodInfo m;
            if (!byName.TryGetValue(name, out m))
            {
                m = FindMessage(type, name);
                byName[name] = m;
            }
            return m;
        }

        /// <summary>Calls a message; an exception is logged (as Unity does) and the frame goes on.</summary>
        internal static object Call(object target, string name) => Call(target, FindNamedMethod(target.GetType(), name));

        internal static object Call(object target, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    ((Action)d)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ===== Lifecycle =====

        /// <summary>Brings one component's Awake / OnEnable / OnDisable state in line with its object and enabled flag.</summary>
        internal static void SyncComponent(Component c)
        {
            if (c.m_Destroyed || c is Transform)
            {
                return;
            }
            GameObject go = c.m_GameObject;
            if (go == null || go.m_Destroyed || go.m_Frozen)
            {
                return;
            }
            MessageSet ms = Messages(c.GetType());
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, ms.Awake);
                if (c.m_Destroyed || go.m_Frozen)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            bool wanted = active && c.EnabledFlag;
            if (wanted && !c.m_EnabledCalled)
            {
                c.m_EnabledCalled = true;
                Call(c, ms.OnEnable);
                if (!c.m_Started && !c.m_StartQueued && !c.m_Destroyed)
                {
                    if (ms.Start == null)
                    {
                        c.m_Started = true;
                    }
                    else
                    {
                        c.m_StartQueued = true;
                        s_PendingStarts.Add(c);
                    }
                }
            }
            else if (!wanted && c.m_EnabledCalled)
            {
                c.m_EnabledCalled = false;
                Call(c, ms.OnDisable);
            }
            if (c.m_RunningCoroutines > 0 && !go.activeInHierarchy)
            {
                StopAllCoroutines((MonoBehaviour)c);
            }
        }

        /// <summary>SyncComponent for an object and its children (after SetActive, SetParent, Instantiate).</summary>
        internal static void SyncHierarchy(GameObject go)
        {
            if (go == null || go.m_Destroyed || go.m_Frozen)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                SyncComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    SyncHierarchy(child.m_GameObject);
                }
            }
        }

        internal static void SendScriptableCreated(ScriptableObject so)
        {
            MessageSet ms = Messages(so.GetType());
            Call(so, ms.Awake);
            Call(so, ms.OnEnable);
        }

        private static void RunPendingStarts()
        {
            int rounds = 0;
            while (s_PendingStarts.Count > 0 && rounds++ < 100)
            {
                Component[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledCalled)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    object result = Call(c, Messages(c.GetType()).Start);
                    IEnumerator routine = result as IEnumerator;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (routine != null && mb != null && !mb.m_Destroyed)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunTick(Phase phase)
        {
            if (s_Tickers.Count == 0)
            {
                return;
            }
            Component[] snapshot = s_Tickers.ToArray();
            foreach (Component c in snapshot)
            {
                if (c.m_Destroyed || !c.m_EnabledCalled)
                {
                    continue;
                }
                MessageSet ms = Messages(c.GetType());
                switch (phase)
                {
                    case Phase.FixedUpdate:
                        if (ms.FixedUpdate != null && c.m_Started)
                        {
                            Call(c, ms.FixedUpdate);
                        }
                        break;
                    case Phase.Update:
                        if (ms.Update != null && c.m_Started)
                        {
                            Call(c, ms.Update);
                        }
                        break;
                    case Phase.LateUpdate:
                        if (ms.LateUpdate != null && c.m_Started)
                        {
                            Call(c, ms.LateUpdate);
                        }
                        break;
                    case Phase.OnPostRender:
                        if (ms.OnPostRender != null)
                        {
                            Camera camera = c.m_GameObject.GetComponent<Camera>();
                            if (camera != null && camera.enabled)
                            {
                                Call(c, ms.OnPostRender);
                            }
                        }
                        break;
                }
            }
        }

        internal static void SendApplicationQuit()
        {
            foreach (GameObject go in new List<GameObject>(LiveGameObjects()))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed)
                    {
                        Call(c, Messages(c.GetType()).OnApplicationQuit);
                    }
                }
            }
        }

        // ===== Invoke =====

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = methodName, due = Time.s_Time + Math.Max(0f, time) });
        }

        private static void RunInvokes()
        {
            if (s_Invokes.Count == 0)
            {
                return;
            }
            List<InvokeEntry> due = new List<InvokeEntry>();
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                InvokeEntry e = s_Invokes[i];
                if (e.target.m_Destroyed || e.due <= Time.s_Time + 1E-9)
                {
                    due.Add(e);
                    s_Invokes.RemoveAt(i);
                    i--;
                }
            }
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (InvokeEntry e in due)
            {
                if (e.target.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = FindNamedMethod(e.target.GetType(), e.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Call(e.target, m);
            }
        }

        // ===== Coroutines =====

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_Stack.Add(routine);
            owner.m_RunningCoroutines++;
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                co.m_WaitFrame = Time.frameCount + 1;
                co.m_WaitUntil = double.NegativeInfinity;
                co.m_WaitFor = null;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Add(nested);
                    continue;
                }
                WaitForSeconds wait = yielded as WaitForSeconds;
                if (wait != null)
                {
                    co.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                }
                Coroutine other = yielded as Coroutine;
                if (other != null && !other.m_Done)
                {
                    co.m_WaitFor = other;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            if (!co.m_Done)
            {
                co.m_Done = true;
                co.m_Owner.m_RunningCoroutines--;
            }
        }

        private static void RunCoroutines()
        {
            if (s_Coroutines.Count == 0)
            {
                return;
            }
            Coroutine[] snapshot = s_Coroutines.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Done)
                {
                    continue;
                }
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Time.frameCount < co.m_WaitFrame || Time.s_Time + 1E-9 < co.m_WaitUntil)
                {
                    continue;
                }
                if (co.m_WaitFor != null && !co.m_WaitFor.m_Done)
                {
                    continue;
                }
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && !co.m_Done && ((routine != null && co == routine) || (enumerator != null && co.m_Routine == enumerator)))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            if (owner.m_RunningCoroutines <= 0)
            {
                return;
            }
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    Finish(co);
                }
            }
        }

        // ===== Destroy =====

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_TimedDestroys.Add(new TimedDestroy { target = obj, due = Time.s_Time + t });
            }
            else if (s_DestroyQueued.Add(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = 0; i < s_TimedDestroys.Count; i++)
            {
                if (s_TimedDestroys[i].due <= Time.s_Time + 1E-9)
                {
                    QueueDestroy(s_TimedDestroys[i].target, 0f);
                    s_TimedDestroys.RemoveAt(i);
                    i--;
                }
            }
            int rounds = 0;
            while (s_DestroyQueue.Count > 0 && rounds++ < 100)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                s_DestroyQueued.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Transform t = o as Transform;
            if (t != null)
            {
                if (t.m_GameObject != null && !t.m_GameObject.m_Destroyed)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                t.m_Destroyed = true;
                return;
            }
            Component c = o as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            ScriptableObject so = o as ScriptableObject;
            if (so != null)
            {
                MessageSet ms = Messages(so.GetType());
                Call(so, ms.OnDisable);
                Call(so, ms.OnDestroy);
            }
            o.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            MessageSet ms = Messages(c.GetType());
            if (c.m_EnabledCalled)
            {
                c.m_EnabledCalled = false;
                Call(c, ms.OnDisable);
            }
            if (c.m_Destroyed)
            {
                return;
            }
            if (c.m_Awoken)
            {
                Call(c, ms.OnDestroy);
            }
            MarkComponentDestroyed(c);
            if (c.m_GameObject != null)
            {
                RemoveRef(c.m_GameObject.m_Components, c);
            }
        }

        private static void MarkComponentDestroyed(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            c.m_Destroyed = true;
            if (c.m_Ticker)
            {
                s_DeadTickers++;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopAllCoroutines(mb);
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroyed)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject go in all)
            {
                go.m_Frozen = true;
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_EnabledCalled && !c.m_Destroyed)
                    {
                        c.m_EnabledCalled = false;
                        Call(c, Messages(c.GetType()).OnDisable);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed)
                    {
                        continue;
                    }
                    if (c.m_Awoken && !(c is Transform))
                    {
                        Call(c, Messages(c.GetType()).OnDestroy);
                    }
                    MarkComponentDestroyed(c);
                }
                if (!go.m_Destroyed)
                {
                    go.m_Destroyed = true;
                    s_DeadObjects++;
                }
            }
            Transform parent = root.m_Transform.m_Parent;
            if (parent != null)
            {
                RemoveRef(parent.m_Children, root.m_Transform);
            }
        }

        /// <summary>Removes by reference (Object.Equals treats all destroyed objects as equal).</summary>
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int index = IndexOfRef(list, item);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Collect(child.m_GameObject, all);
            }
        }
    }
}
