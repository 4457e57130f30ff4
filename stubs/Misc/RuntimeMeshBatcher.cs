// Stand-in for the Runtime Mesh Batcher (RuntimeMeshBatcher, MeshBatcherGridType): plain stand-in; "combining" makes an empty "Combined" object and switches the given objects' mesh renderers off, uncombining switches them back on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum MeshBatcherGridType { Grid2D }

public static class RuntimeMeshBatcher
{
    static readonly Dictionary<GameObject, MeshRenderer[]> batches = new Dictionary<GameObject, MeshRenderer[]>(ReferenceEqualityComparer.Instance);

    static RuntimeMeshBatcher()
    {
        EngineHost.Resetting += () => batches.Clear();
    }

    /// <summary>Switches off the enabled mesh renderers under the given objects; returns the "Combined" object that stands for them.</summary>
    public static GameObject CombineMeshes(GameObject[] gameObjects, bool destroyOriginals, bool disableOriginals, bool generateColliders, MeshBatcherGridType gridType, float cellSize)
    {
        if (gameObjects.Length == 0) return null;
        MeshRenderer[] renderers = gameObjects.SelectMany(g => g.GetComponentsInChildren<MeshRenderer>()).Where(r => r.enabled).Distinct().ToArray();
        foreach (MeshRenderer renderer in renderers) renderer.enabled = false;
        GameObject combined = new GameObject("Combined");
        batches[combined] = renderers;
        return combined;
    }

    /// <summary>Switches the batched renderers back on and destroys the combined object.</summary>
    public static void UncombineMeshes(GameObject combined)
    {
        if (batches.Remove(combined, out MeshRenderer[] renderers))
        {
            foreach (MeshRenderer renderer in renderers) if (renderer != null) renderer.enabled = true;
        }
        Object.Destroy(combined);
    }
}
