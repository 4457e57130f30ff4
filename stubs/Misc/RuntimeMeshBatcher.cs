// Stand-in for the Runtime Mesh Batcher (RuntimeMeshBatcher, MeshBatcherGridType): plain stand-in; "combining" makes an empty "Combined" object and switches the given objects' mesh renderers off, uncombining switches them back on.
using System.Collections.Generic;
using UnityEngine;

public enum MeshBatcherGridType
{
    Grid2D
}

/// <summary>Batches static meshes into one object. No mesh is built here: the combined object
/// stands for the batch, and the batched renderers are switched off until uncombined.</summary>
public static class RuntimeMeshBatcher
{
    private static readonly Dictionary<GameObject, List<MeshRenderer>> batches = new Dictionary<GameObject, List<MeshRenderer>>(ReferenceEqualityComparer.Instance);

    static RuntimeMeshBatcher()
    {
        EngineHost.Resetting += () => batches.Clear();
    }

    /// <summary>Switches off the enabled mesh renderers of the given objects and their active
    /// children, and returns the new "Combined" object that stands for them (null when no
    /// object was given).</summary>
    public static GameObject CombineMeshes(GameObject[] gameObjects, bool destroyOriginals, bool disableOriginals, bool generateColliders, MeshBatcherGridType gridType, float cellSize)
    {
        List<MeshRenderer> switchedOff = new List<MeshRenderer>();
        bool any = false;
        if (gameObjects != null)
        {
            foreach (GameObject gameObject in gameObjects)
            {
                if (gameObject == null)
                {
                    continue;
                }
                any = true;
                foreach (MeshRenderer renderer in gameObject.GetComponentsInChildren<MeshRenderer>())
                {
                    if (renderer.enabled && !switchedOff.Contains(renderer))
                    {
                        renderer.enabled = false;
                        switchedOff.Add(renderer);
                    }
                }
            }
        }
        if (!any)
        {
            return null;
        }
        GameObject combined = new GameObject("Combined");
        batches[combined] = switchedOff;
        return combined;
    }

    /// <summary>Switches the batched renderers back on and destroys the combined object.</summary>
    public static void UncombineMeshes(GameObject combined)
    {
        if (ReferenceEquals(combined, null))
        {
            return;
        }
        List<MeshRenderer> switchedOff;
        if (batches.TryGetValue(combined, out switchedOff))
        {
            batches.Remove(combined);
            foreach (MeshRenderer renderer in switchedOff)
            {
                if (renderer != null)
                {
                    renderer.enabled = true;
                }
            }
        }
        if (combined != null)
        {
            Object.Destroy(combined);
        }
    }
}
