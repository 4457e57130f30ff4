// Stand-in for Unity's engine (UnityEngine): EngineHost, the player loop the host drives (object registry, messages, coroutines, Invoke, Destroy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Raised after the clocks advanced (FrameStarting), after every Update (Updating),
        /// after every LateUpdate (LateUpdating), and by Reset once every object is gone (Resetting).</summary>
        public static event Action FrameStarting, Updating, LateUpdating, Resetting;

        /// <summary>Set by Application.Quit, after OnApplicationQuit was sent.</summary>
        public static bool QuitRequested { get; internal set; }

        // The GameObject a component constructor is running for (AddComponent / Instantiate).
        internal static GameObject s_PendingOwner;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, double due)> s_Invokes = new List<(MonoBehaviour, string, double)>();
        // Insertion-ordered; each object once.
        internal static readonly HashSet<Object> s_DestroyQueue = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        static readonly List<Component> s_Tickers = new List<Component>(), s_PendingStarts = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly string[] s_TickMessages = { "FixedUpdate", "Update", "LateUpdate", "OnPostRender" };
        static readonly Type[] s_EngineBases = { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static double s_FixedAccumulator;

        /// <summary>Runs one frame of 1/60 s (unscaled).</summary>
        public static void Frame()
        {
            Time.Advance(1f / 60f);
            Raise(FrameStarting);
            RunPendingStarts();
            for (s_FixedAccumulator += Time.s_DeltaTime; s_FixedAccumulator >= Time.FixedStep - 1E-7; s_FixedAccumulator -= Time.FixedStep)
            {
                Time.s_InFixedStep = true;
                RunTick("FixedUpdate");
                Time.s_InFixedStep = false;
            }
            RunPendingStarts();
            RunTick("Update");
            Raise(Updating);
            RunCoroutines();
            RunInvokes();
            RunTick("LateUpdate");
            Raise(LateUpdating);
            RunTick("OnPostRender");
            // The project destroys only GameObjects; anything else is just marked destroyed.
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch.Where(o => !o.m_Destroyed))
                {
                    if (o is GameObject go)
                    {
                        DestroyGameObject(go);
                    }
                    else
                    {
                        // A destroyed component or other non-GameObject Object is only marked
                        // here: it gets no OnDisable or OnDestroy, and a component stays in its
                        // object's list, whereas Unity sends both to a destroyed component and
                        // removes it from its GameObject.
                        o.m_Destroyed = true;
                    }
                }
            }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Tickers.RemoveAll(c => c.m_Destroyed);
        }

        /// <summary>Runs frames until that much unscaled time passed (stops early once quit was requested).</summary>
        public static void Run(float seconds)
        {
            for (double elapsed = 0.0; elapsed + 1f / 60f * 0.5 < seconds && !QuitRequested; elapsed += 1f / 60f)
            {
                Frame();
            }
        }

        /// <summary>Destroys every object now, clears all engine state and the clocks, raises Resetting.</summary>
        public static void Reset()
        {
            // Objects made while others are destroyed are destroyed in the next pass.
            for (int pass = 0; pass < 4; pass++)
            {
                foreach (GameObject go in s_Objects.Where(go => !go.m_Destroyed && go.m_Transform.m_Parent == null).ToList())
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                go.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_Objects.Clear();
            s_Tickers.Clear();
            s_PendingStarts.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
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

        /// <summary>Live GameObjects in creation order.</summary>
        internal static IEnumerable<GameObject> LiveGameObjects() => s_Objects.Where(go => !go.m_Destroyed);

        /// <summary>A new component of that type on owner (its constructor sees owner as gameObject).</summary>
        internal static Component NewComponent(Type type, GameObject owner)
        {
            GameObject previous = s_PendingOwner;
            s_PendingOwner = owner;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                s_PendingOwner = previous;
            }
            owner.m_Components.Add(c);
            if (s_TickMessages.Any(m => Method(type, m) != null))
            {
                s_Tickers.Add(c);
            }
            return c;
        }

        /// <summary>The most derived parameterless instance method of that name below the engine's base classes, any access level.</summary>
        static MethodInfo Method(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && !s_EngineBases.Contains(t); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Sends a message; an exception is logged (as Unity does) and the frame goes on.</summary>
        internal static void Call(object target, string message)
        {
            try
            {
                Method(target.GetType(), message)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Raise(Action handlers)
        {
            foreach (Action handler in handlers?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Brings one component's Awake / OnEnable / OnDisable state in line with its object and enabled flag.</summary>
        internal static void SyncComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || c is Transform || go == null || go.m_Frozen)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
                if (c.m_Destroyed || go.m_Frozen)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            bool wanted = active && (c is not Behaviour b || b.m_Enabled);
            if (wanted && !c.m_EnabledCalled)
            {
                c.m_EnabledCalled = true;
                Call(c, "OnEnable");
                if (!c.m_Started && !c.m_StartQueued && !c.m_Destroyed)
                {
                    // Without Start, Update may run this very frame.
                    c.m_Started = Method(c.GetType(), "Start") == null;
                    c.m_StartQueued = !c.m_Started;
                    if (c.m_StartQueued)
                    {
                        s_PendingStarts.Add(c);
                    }
                }
            }
            else if (!wanted && c.m_EnabledCalled)
            {
                c.m_EnabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mb && !go.activeInHierarchy)
            {
                StopAllCoroutines(mb);
            }
        }

        /// <summary>SyncComponent for an object and its active children (after SetActive, SetParent, Instantiate).</summary>
        internal static void SyncHierarchy(GameObject go)
        {
            if (go == null || go.m_Frozen)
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

        static void RunPendingStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                Component[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (!c.m_Destroyed && !c.m_Started && c.m_EnabledCalled)
                    {
                        c.m_Started = true;
                        // A Start that returns IEnumerator is only invoked, so its iterator body
                        // never runs here, whereas Unity runs such a Start as a coroutine.
                        Call(c, "Start");
                    }
                }
            }
        }

        /// <summary>Sends a per-frame message to the started, enabled components (OnPostRender: to those beside an enabled camera).</summary>
        static void RunTick(string message)
        {
            foreach (Component c in s_Tickers.ToArray())
            {
                if (!c.m_Destroyed && c.m_EnabledCalled && Method(c.GetType(), message) != null
                    && (message == "OnPostRender" ? c.m_GameObject.GetComponent<Camera>() is Camera camera && camera.enabled : c.m_Started))
                {
                    Call(c, message);
                }
            }
        }

        static void RunInvokes()
        {
            Predicate<(MonoBehaviour target, string method, double due)> isDue = e => e.target.m_Destroyed || e.due <= Time.s_Time + 1E-9;
            var due = s_Invokes.FindAll(isDue);
            s_Invokes.RemoveAll(isDue);
            foreach (var e in due.Where(e => !e.target.m_Destroyed).OrderBy(e => e.due))
            {
                if (Method(e.target.GetType(), e.method) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
                else
                {
                    Call(e.target, e.method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the routine to its next yield: null or anything else waits a frame, WaitForSeconds its time too.</summary>
        static void Step(Coroutine co)
        {
            try
            {
                co.m_Done |= !co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.m_Done = true;
            }
            co.m_WaitFrame = Time.frameCount + 1;
            // Only WaitForSeconds gets its own wait; any other yielded value, such as a nested
            // Coroutine, WaitUntil or WaitForEndOfFrame, resumes after one frame here, whereas
            // Unity waits for the nested routine to finish, the condition to hold or the end of
            // the frame.
            co.m_WaitUntil = !co.m_Done && co.m_Routine.Current is WaitForSeconds wait ? Time.s_Time + wait.m_Seconds : double.NegativeInfinity;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray().Where(co => !co.m_Done))
            {
                GameObject go = co.m_Owner.m_GameObject;
                if (co.m_Owner.m_Destroyed || go == null || !go.activeInHierarchy)
                {
                    co.m_Done = true;
                }
                else if (Time.frameCount >= co.m_WaitFrame && Time.s_Time + 1E-9 >= co.m_WaitUntil)
                {
                    Step(co);
                }
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(co => ReferenceEquals(co.m_Owner, owner)))
            {
                co.m_Done = true;
            }
        }

        /// <summary>OnDisable to the enabled components of the whole hierarchy, then OnDestroy to the awoken ones.</summary>
        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = root.Tree(true).ToList();
            all.ForEach(go => go.m_Frozen = true);
            foreach (Component c in all.SelectMany(go => go.m_Components.ToArray()).Where(c => c.m_EnabledCalled && !c.m_Destroyed))
            {
                c.m_EnabledCalled = false;
                Call(c, "OnDisable");
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray().Where(c => !c.m_Destroyed))
                {
                    if (c.m_Awoken)
                    {
                        Call(c, "OnDestroy");
                    }
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                    }
                }
                go.m_Destroyed = true;
            }
            root.m_Transform.m_Parent?.m_Children.RemoveAll(t => ReferenceEquals(t, root.m_Transform));
        }
    }
}
