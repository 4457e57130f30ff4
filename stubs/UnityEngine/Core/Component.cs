// Stand-in for Unity's engine (UnityEngine): Component, Behaviour, MonoBehaviour (Invoke, coroutines) and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        // Set while AddComponent or Instantiate builds the component, so constructors can see it.
        internal GameObject m_GameObject = EngineHost.s_PendingOwner;
        // Lifecycle state, kept by EngineHost.
        internal bool m_Awoken, m_EnabledCalled, m_Started, m_StartQueued;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject != null ? m_GameObject.m_Transform : null;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>This object first, then each parent. Without includeInactive, inactive objects are skipped.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                T found = includeInactive || t.m_GameObject.activeInHierarchy ? t.m_GameObject.GetComponent<T>() : default;
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Turning it off sends OnDisable, turning it on sends OnEnable (when the object is active).</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineHost.SyncComponent(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => EngineHost.s_Invokes.Add((this, methodName, Time.s_Time + Math.Max(0f, time)));

        /// <summary>Runs the routine up to its first yield now, the rest in later frames.
        /// It stops when this object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            EngineHost.Call(instance, "Awake");
            EngineHost.Call(instance, "OnEnable");
            return instance;
        }
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds(float seconds)
    {
        internal readonly float m_Seconds = seconds;
    }

    /// <summary>A running coroutine: it resumes once frameCount reaches m_WaitFrame and time m_WaitUntil.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
    }
}
