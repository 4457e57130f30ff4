using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of prefab copies. Spawn reuses a recycled (inactive) copy of the prefab, or instantiates a
/// new one, then places and activates it so its OnEnable runs again. Recycle deactivates a copy
/// back into its prefab's pool; an object that came from no pool is only deactivated. Spawn does
/// no parenting: callers parent what they spawn.
/// </summary>
public static class ObjectPool
{
    // Keyed by reference: a destroyed object must still find its own entry.
    static readonly Dictionary<GameObject, Stack<GameObject>> pools =
        new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
    static readonly HashSet<GameObject> pooled = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
    // Each copy maps back to the prefab it was made from.
    static readonly Dictionary<GameObject, GameObject> prefabOf =
        new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    static ObjectPool()
    {
        EngineHost.Resetting += Clear;
    }

    static void Clear()
    {
        pools.Clear();
        pooled.Clear();
        prefabOf.Clear();
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null) return null;

        GameObject copy = TakeFromPool(prefab);
        if (copy == null)
        {
            copy = Object.Instantiate(prefab, position, rotation);
            if (copy == null) return null;
            prefabOf[copy] = prefab;
        }
        else
        {
            // A copy left under a switched-off parent would never come alive.
            Transform parent = copy.transform.parent;
            if (parent != null && !parent.gameObject.activeInHierarchy)
            {
                copy.transform.SetParent(null);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
        }

        copy.SetActive(true);
        return copy;
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        if (prefab == null) return null;
        return prefab.Spawn(position, prefab.transform.rotation);
    }

    /// <summary>
    /// Spawns the component's GameObject and returns the same component on the copy.
    /// </summary>
    public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        if (prefab == null) return null;

        GameObject copy = prefab.gameObject.Spawn(position, rotation);
        if (copy == null) return null;
        if (typeof(T) == typeof(Transform)) return copy.transform as T;
        return copy.GetComponent<T>();
    }

    public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
    {
        if (prefab == null) return null;
        return prefab.Spawn(position, prefab.transform.rotation);
    }

    public static void Recycle(this GameObject obj)
    {
        if (obj == null) return;

        obj.SetActive(false);

        GameObject prefab;
        if (!prefabOf.TryGetValue(obj, out prefab) || prefab == null) return;
        if (!pooled.Add(obj)) return;

        Stack<GameObject> stack;
        if (!pools.TryGetValue(prefab, out stack))
        {
            stack = new Stack<GameObject>();
            pools[prefab] = stack;
        }
        stack.Push(obj);
    }

    public static void Recycle(this Component component)
    {
        if (component == null) return;
        component.gameObject.Recycle();
    }

    static GameObject TakeFromPool(GameObject prefab)
    {
        Stack<GameObject> stack;
        if (!pools.TryGetValue(prefab, out stack)) return null;

        while (stack.Count > 0)
        {
            GameObject copy = stack.Pop();
            pooled.Remove(copy);
            // Destroyed copies and copies switched on by someone else are dropped.
            if (copy != null && !copy.activeSelf) return copy;
        }
        return null;
    }
}
