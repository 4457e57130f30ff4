// Stand-in for Unity's engine (UnityEngine): what Instantiate does, copying objects the way Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate: the hierarchy is rebuilt with a fresh instance of each component (field initializers
    /// run), then the serialized fields are copied: public or [SerializeField] instance fields (base
    /// classes included) that are not [NonSerialized] or readonly, of a type Unity can serialize
    /// (values, strings, enums, engine structs, objects, arrays and List&lt;T&gt;, [Serializable] classes and
    /// structs). Delegates, dictionaries, interfaces and unmarked classes keep their fresh values.
    /// References to objects inside the copied hierarchy point at their copies.
    /// </summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_NeedsDeepCopy = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceRoot == null && sourceComponent != null)
            {
                sourceRoot = sourceComponent.m_GameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

            if (sourceRoot == null)
            {
                ScriptableObject so = original as ScriptableObject;
                if (so != null)
                {
                    ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    map[so] = copy;
                    CopyFields(so, copy, map, 0);
                    copy.name = so.name + "(Clone)";
                    EngineHost.SendScriptableCreated(copy);
                    return copy;
                }
                return original.CloneAsset();
            }

            List<GameObject> clones = new List<GameObject>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(sourceRoot, null, map, clones, pairs);
            root.name = sourceRoot.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
                Behaviour from = pair.Key as Behaviour;
                Behaviour to = pair.Value as Behaviour;
                if (from != null && to != null)
                {
                    to.SetEnabledSilently(from.enabled);
                }
            }

            Transform rootTransform = root.m_Transform;
            if (parent != null)
            {
                rootTransform.m_Parent = parent;
                parent.m_Children.Add(rootTransform);
            }
            else
            {
                rootTransform.m_LocalPosition = sourceRoot.m_Transform.position;
                rootTransform.m_LocalRotation = sourceRoot.m_Transform.rotation;
            }
            if (setPose)
            {
                rootTransform.position = position;
                rootTransform.rotation = rotation;
            }

            foreach (GameObject go in clones)
            {
                go.m_Frozen = false;
            }
            EngineHost.SyncHierarchy(root);

            if (sourceComponent != null)
            {
                return map[sourceComponent];
            }
            return root;
        }

        private static GameObject CloneObject(GameObject source, Transform cloneParent, Dictionary<Object, Object> map,
            List<GameObject> clones, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = source.m_Transform;
            GameObject copy = new GameObject(source.name, st.GetType(), true);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.hideFlags = source.hideFlags;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            Transform ct = copy.m_Transform;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            if (cloneParent != null)
            {
                ct.m_Parent = cloneParent;
                cloneParent.m_Children.Add(ct);
            }
            map[source] = copy;
            map[st] = ct;
            clones.Add(copy);

            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component cc = EngineHost.CreateComponent(c.GetType(), copy);
                copy.AddComponentInternal(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                if (!child.m_GameObject.m_Destroyed)
                {
                    CloneObject(child.m_GameObject, ct, map, clones, pairs);
                }
            }
            return copy;
        }

        // ----- Field copying -----

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                object value = f.GetValue(source);
                object existing = f.FieldType.IsValueType ? null : f.GetValue(target);
                f.SetValue(target, CopyValue(value, existing, map, depth));
            }
        }

        private static object CopyValue(object value, object existing, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return existing;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), null, map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, null, map, depth + 1));
                }
                return list;
            }
            if (t.IsValueType)
            {
                if (!NeedsDeepCopy(t))
                {
                    return value;
                }
                // value is a fresh box of the struct: its fields are replaced in place.
                foreach (FieldInfo f in FieldsOf(t))
                {
                    f.SetValue(value, CopyValue(f.GetValue(value), null, map, depth + 1));
                }
                return value;
            }
            object target = existing != null && existing.GetType() == t && !ReferenceEquals(existing, value) ? existing : NewInstance(t);
            CopyFields(value, target, map, depth + 1);
            return target;
        }

        private static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>The fields Instantiate copies for a type, base types included.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!IsCopyable(f.FieldType))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)
                || t == typeof(Transform) || t == typeof(RectTransform);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Whether a field of this type is one Unity's serializer would keep.</summary>
        private static bool IsCopyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef || t.IsInterface || t == typeof(object))
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElementCopyable(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsElementCopyable(t.GetGenericArguments()[0]);
            }
            if (t.IsAbstract || t.ContainsGenericParameters || Nullable.GetUnderlyingType(t) != null || IsSystemType(t))
            {
                return false;
            }
            if (t.IsValueType)
            {
                return t.Assembly == s_EngineAssembly || IsMarkedSerializable(t);
            }
            return IsMarkedSerializable(t);
        }

        private static bool IsElementCopyable(Type t)
        {
            return !t.IsArray && !IsList(t) && IsCopyable(t);
        }

        private static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? string.Empty;
            return ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal);
        }

        private static bool IsMarkedSerializable(Type t)
        {
            for (Type x = t; x != null && x != typeof(object) && !IsSystemType(x); x = x.BaseType)
            {
                if (x.IsDefined(typeof(SerializableAttribute), false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Structs holding only plain values are copied as a whole.</summary>
        private static bool NeedsDeepCopy(Type t)
        {
            bool needs;
            if (s_NeedsDeepCopy.TryGetValue(t, out needs))
            {
                return needs;
            }
            needs = false;
            foreach (FieldInfo f in FieldsOf(t))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string))
                {
                    continue;
                }
                if (ft.IsValueType && ft != t && !NeedsDeepCopy(ft))
                {
                    continue;
                }
                needs = true;
                break;
            }
            s_NeedsDeepCopy[t] = needs;
            return needs;
        }

        /// <summary>After a memberwise copy of an asset: lists, arrays, dictionaries and sets are duplicated, not shared.</summary>
        internal static void DuplicateCollections(Object clone)
        {
            for (Type t = clone.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    if (value == null)
                    {
                        continue;
                    }
                    Type vt = value.GetType();
                    Array array = value as Array;
                    if (array != null)
                    {
                        f.SetValue(clone, array.Clone());
                        continue;
                    }
                    if (vt.IsGenericType)
                    {
                        Type def = vt.GetGenericTypeDefinition();
                        Type[] args = vt.GetGenericArguments();
                        Type source = null;
                        if (def == typeof(List<>) || def == typeof(HashSet<>))
                        {
                            source = typeof(IEnumerable<>).MakeGenericType(args);
                        }
                        else if (def == typeof(Dictionary<,>))
                        {
                            source = typeof(IDictionary<,>).MakeGenericType(args);
                        }
                        ConstructorInfo ctor = source != null ? vt.GetConstructor(new Type[] { source }) : null;
                        if (ctor != null)
                        {
                            f.SetValue(clone, ctor.Invoke(new object[] { value }));
                        }
                    }
                }
            }
        }
    }
}
