// Stand-in for Unity's engine (UnityEngine): Object, the base of every engine object (fake-null once destroyed, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        private int m_InstanceID;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++s_NextInstanceId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? string.Empty;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
            bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (lhsNull || rhsNull)
            {
                return false;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public override bool Equals(object other)
        {
            Object otherAsObject = other as Object;
            if ((object)otherAsObject == null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, otherAsObject);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            if (m_Destroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        // ----- Destroy -----

        /// <summary>Destroys the object at the end of this frame (or t seconds of scaled time from now).
        /// A GameObject goes with its whole hierarchy; a component alone.</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            EngineHost.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ----- Instantiate -----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        /// <summary>Copy of a non-scene object (material, text asset ...): fields copied, collections duplicated.</summary>
        internal Object CloneAsset()
        {
            Object clone = (Object)MemberwiseClone();
            clone.m_InstanceID = ++s_NextInstanceId;
            clone.m_Destroyed = false;
            clone.m_Name = m_Name + "(Clone)";
            Cloner.DuplicateCollections(clone);
            return clone;
        }

        // ----- Find -----

        /// <summary>First object of the type on an active GameObject (components enabled or not).</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                List<Component> components = go.m_Components;
                for (int i = 0; i < components.Count; i++)
                {
                    if (type.IsInstanceOfType(components[i]) && !components[i].m_Destroyed)
                    {
                        return components[i];
                    }
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in FindAll(typeof(T)))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindAll(type).ToArray();
        }

        private static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                List<Component> components = go.m_Components;
                for (int i = 0; i < components.Count; i++)
                {
                    if (type.IsInstanceOfType(components[i]) && !components[i].m_Destroyed)
                    {
                        found.Add(components[i]);
                    }
                }
            }
            return found;
        }
    }
}
