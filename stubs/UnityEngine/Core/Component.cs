// Stand-in for Unity's engine (UnityEngine): Component, Behaviour, MonoBehaviour (Invoke, coroutines) and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle state, kept by EngineHost.
        internal bool m_Awoken;
        internal bool m_EnabledCalled;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_Ticker;
        internal int m_RunningCoroutines;

        public Component()
        {
            // Set while AddComponent or Instantiate builds the component, so constructors can see it.
            m_GameObject = EngineHost.s_PendingOwner;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
        }

        internal override string GetName()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        /// <summary>Enabled flag as the lifecycle sees it (always true for components that are not Behaviours).</summary>
        internal virtual bool EnabledFlag
        {
            get { return true; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return m_GameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>Turning it off sends OnDisable, turning it on sends OnEnable (when the object is active).</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_GameObject != null && !m_Destroyed)
                {
                    EngineHost.SyncComponent(this);
                }
            }
        }

        internal override bool EnabledFlag
        {
            get { return m_Enabled; }
        }

        internal void SetEnabledSilently(bool value)
        {
            m_Enabled = value;
        }

        public bool isActiveAndEnabled
        {
            get { return m_EnabledCalled && !m_Destroyed; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        /// <summary>Runs the routine up to its first yield now, the rest in later frames.
        /// It stops when this object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineHost.StopCoroutine(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineHost.StopCoroutine(this, null, routine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopAllCoroutines(this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.SendScriptableCreated(instance);
            return instance;
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal System.Collections.Generic.List<IEnumerator> m_Stack = new System.Collections.Generic.List<IEnumerator>();
        internal bool m_Done;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal Coroutine m_WaitFor;

        internal Coroutine()
        {
        }
    }
}
