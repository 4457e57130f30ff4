// Stand-in for Unity's engine (UnityEngine): GameObject, a named holder of components with one Transform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // While Instantiate builds a copy: no lifecycle until the copy is complete.
        internal bool m_Frozen;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, components.LastOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform), false)
        {
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType, bool frozen)
        {
            m_Name = name;
            m_Frozen = frozen;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.s_Objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            // On an object already destroyed SetActive does nothing here, whereas Unity throws a
            // MissingReferenceException.
            if (!m_Destroyed && m_ActiveSelf != value)
            {
                m_ActiveSelf = value;
                EngineHost.SyncHierarchy(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the [RequireComponent] ones first; a Transform type (RectTransform) replaces the Transform.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(m_Transform))
                {
                    ReplaceTransform(type);
                }
                return m_Transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!m_Components.Any(c => req.m_Type.IsInstanceOfType(c) && !c.m_Destroyed))
                {
                    AddComponent(req.m_Type);
                }
            }
            Component component = EngineHost.NewComponent(type, this);
            if (!m_Frozen)
            {
                EngineHost.SyncComponent(component);
            }
            return component;
        }

        void ReplaceTransform(Type type)
        {
            Transform old = m_Transform, t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.localPosition = old.localPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Destroyed = true;
            m_Components[0] = m_Transform = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found && !c.m_Destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        /// <summary>Depth first, this object first. Without includeInactive, inactive objects are skipped.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        IEnumerable<T> InChildren<T>(bool includeInactive) => includeInactive || activeInHierarchy
            ? Tree(includeInactive).SelectMany(go => go.m_Components).Where(c => !c.m_Destroyed).OfType<T>() : Enumerable.Empty<T>();

        /// <summary>This object and its children depth first (the active ones only, unless all).</summary>
        internal IEnumerable<GameObject> Tree(bool all) => m_Transform.m_Children.Where(t => all || t.m_GameObject.m_ActiveSelf)
            .SelectMany(t => t.m_GameObject.Tree(all)).Prepend(this);

        /// <summary>An active GameObject by name.</summary>
        public static GameObject Find(string name) => EngineHost.LiveGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }
}
