// Stand-in for Unity's engine (UnityEngine): Object, the base of every engine object (fake-null once destroyed, Destroy, Instantiate, Find).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_Id = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        /// <summary>A component's name is its GameObject's.</summary>
        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set
            {
                if (this is Component c && c.m_GameObject != null)
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => m_Id;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object (a GameObject with its whole hierarchy) at the end of this frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.s_DestroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, true, position, rotation);

        /// <summary>First object of the type on an active GameObject (components enabled or not).</summary>
        public static T FindObjectOfType<T>() where T : Object => FindAll<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindAll<T>().ToArray();

        static IEnumerable<T> FindAll<T>() where T : Object => EngineHost.LiveGameObjects().Where(go => go.activeInHierarchy)
            .SelectMany(go => go.m_Components).Where(c => !c.m_Destroyed).OfType<T>();
    }
}
