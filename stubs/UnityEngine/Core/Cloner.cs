// Stand-in for Unity's engine (UnityEngine): what Instantiate does, copying objects the way Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Fresh components (field initializers run), then their serialized fields copied; references
    /// into the copied hierarchy point at the copies, other fields keep their fresh values.</summary>
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] s_CoreTypes = { typeof(object), typeof(ValueType), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Copies a GameObject, or a component's GameObject (returning the component's copy).</summary>
        internal static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            // Any other Object, such as a ScriptableObject, fails the Component cast here and
            // throws, whereas Unity's Instantiate copies it.
            GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(source, null, map, pairs);
            root.m_Name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map);
                if (from is Behaviour behaviour)
                {
                    ((Behaviour)to).m_Enabled = behaviour.m_Enabled;
                }
            }
            Transform t = root.m_Transform;
            t.localPosition = source.m_Transform.position;
            t.m_LocalRotation = source.m_Transform.rotation;
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            foreach (GameObject go in root.Tree(true))
            {
                go.m_Frozen = false;
            }
            EngineHost.SyncHierarchy(root);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Transform st = source.m_Transform;
            GameObject copy = new GameObject(source.name, st.GetType(), true) { layer = source.layer, tag = source.tag, m_ActiveSelf = source.m_ActiveSelf };
            Transform ct = copy.m_Transform;
            ct.localPosition = st.localPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.localScale = st.localScale;
            if (parent != null)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source.m_Components.Where(c => !(c is Transform)))
            {
                Component cc = EngineHost.NewComponent(c.GetType(), copy);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in st.m_Children)
            {
                CloneObject(child.m_GameObject, ct, map, pairs);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                f.SetValue(target, Copy(f.GetValue(source), f.FieldType.IsValueType ? null : f.GetValue(target), map));
            }
        }

        /// <summary>A copy of a field's value; a [Serializable] class is copied into the target's existing instance of that type.</summary>
        static object Copy(object value, object existing, Dictionary<Object, Object> map)
        {
            // The copy takes the value's runtime type, so a derived instance held in a field of a
            // base class type stays derived here; Unity's serializer, without
            // [SerializeReference], rebuilds it as the field's declared type.
            Type t = value?.GetType();
            // A null array, list or [Serializable] class comes back as null, so the copy keeps the
            // null, whereas Unity's serializer gives the copy an empty array or list or a new
            // instance.
            if (value == null || t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), null, map), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, null, map));
                }
                return list;
            }
            // A struct is value's own box, its fields replaced in place.
            object target = t.IsValueType ? value : existing != null && existing.GetType() == t && !ReferenceEquals(existing, value) ? existing
                : t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, target, map);
            return target;
        }

        /// <summary>The public or [SerializeField] fields of a type and its bases, not readonly or [NonSerialized], of a type Unity serializes.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            if (!s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; !s_CoreTypes.Contains(t); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared).Where(f => !f.IsInitOnly && !f.IsNotSerialized
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsCopyable(f.FieldType)));
                }
                s_Fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Values, strings, objects, arrays and lists of those, engine structs, [Serializable] classes and structs.</summary>
        static bool IsCopyable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? t.GetArrayRank() == 1 && IsElementCopyable(t.GetElementType())
            : IsList(t) ? IsElementCopyable(t.GetGenericArguments()[0])
            : !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !IsSystemType(t) && (t.IsValueType && t.Assembly == typeof(Object).Assembly || IsMarkedSerializable(t)));

        static bool IsElementCopyable(Type t) => !t.IsArray && !IsList(t) && IsCopyable(t);

        static bool IsSystemType(Type t) => t.Namespace == "System" || t.Namespace?.StartsWith("System.") == true;

        static bool IsMarkedSerializable(Type t)
        {
            for (Type x = t; x != null && !IsSystemType(x); x = x.BaseType)
            {
                if (x.IsDefined(typeof(SerializableAttribute), false))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
