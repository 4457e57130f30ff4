// Stand-in for Unity's engine (UnityEngine): GameObject, a named holder of components with one Transform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Frozen;
        private int m_Layer;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, typeof(Transform), false);
        }

        public GameObject(string name, params Type[] components)
        {
            Type transformType = typeof(Transform);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != null && typeof(Transform).IsAssignableFrom(t))
                    {
                        transformType = t;
                    }
                }
            }
            Init(name, transformType, false);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != null && !typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        /// <summary>A GameObject built by Instantiate: no lifecycle until the copy is complete.</summary>
        internal GameObject(string name, Type transformType, bool constructing)
        {
            Init(name, transformType, constructing);
        }

        private void Init(string name, Type transformType, bool constructing)
        {
            this.name = name;
            m_Frozen = constructing;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                GameObject go = this;
                while (go != null)
                {
                    if (!go.m_ActiveSelf)
                    {
                        return false;
                    }
                    Transform parent = go.m_Transform.m_Parent;
                    go = parent != null ? parent.m_GameObject : null;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            EngineHost.SyncHierarchy(this);
        }

        // ----- Components -----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed)
            {
                return null;
            }
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform))
                {
                    ReplaceTransform(componentType);
                }
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new Type[] { req.m_Type })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = EngineHost.CreateComponent(componentType, this);
            AddComponentInternal(component);
            if (!m_Frozen)
            {
                EngineHost.SyncComponent(component);
            }
            return component;
        }

        internal void AddComponentInternal(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            EngineHost.RegisterComponent(component);
        }

        /// <summary>Puts a Transform of another kind (RectTransform) in place of the current one.</summary>
        private void ReplaceTransform(Type transformType)
        {
            Transform old = m_Transform;
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int index = EngineHost.IndexOfRef(old.m_Parent.m_Children, old);
                old.m_Parent.m_Children[index] = t;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Components[0] = t;
            m_Transform = t;
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < m_Components.Count; i++)
            {
                Component c = m_Components[i];
                if (c is T && !c.m_Destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < m_Components.Count; i++)
            {
                Component c = m_Components[i];
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectOwn(found);
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            for (int i = 0; i < m_Components.Count; i++)
            {
                if (type.IsInstanceOfType(m_Components[i]) && !m_Components[i].m_Destroyed)
                {
                    found.Add(m_Components[i]);
                }
            }
            return found.ToArray();
        }

        private void CollectOwn<T>(List<T> found)
        {
            for (int i = 0; i < m_Components.Count; i++)
            {
                Component c = m_Components[i];
                if (c is T && !c.m_Destroyed)
                {
                    found.Add((T)(object)c);
                }
            }
        }

        /// <summary>Depth first, this object first. Without includeInactive, inactive objects are skipped.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            return FindInChildren<T>(this, includeInactive);
        }

        private static T FindInChildren<T>(GameObject go, bool includeInactive)
        {
            T own = go.GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject child = children[i].m_GameObject;
                if (!includeInactive && !child.m_ActiveSelf)
                {
                    continue;
                }
                T found = FindInChildren<T>(child, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, includeInactive, found);
            }
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            go.CollectOwn(found);
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject child = children[i].m_GameObject;
                if (!includeInactive && !child.m_ActiveSelf)
                {
                    continue;
                }
                CollectInChildren(child, includeInactive, found);
            }
        }

        /// <summary>This object first, then each parent. Without includeInactive, inactive objects are skipped.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            Transform t = m_Transform;
            while (t != null)
            {
                GameObject go = t.m_GameObject;
                if (includeInactive || go.activeInHierarchy)
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
                t = t.m_Parent;
            }
            return default(T);
        }

        /// <summary>An active GameObject by name, or by a path such as "Root/Child".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject go in EngineHost.LiveGameObjects())
                {
                    if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    if (rest == null)
                    {
                        return go;
                    }
                    Transform found = go.m_Transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineHost.LiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
