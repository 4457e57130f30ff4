using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

/// <summary>
/// A place where a player may start. Every enabled spawn point is listed in get.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public static List<SpawnPoint> get = new List<SpawnPoint>();

    void OnEnable()
    {
        if (!get.Contains(this))
        {
            get.Add(this);
        }
    }

    void OnDisable()
    {
        get.Remove(this);
    }

    /// <summary>
    /// Switches off the spawn points painted in utilSystem that stand inside a wall: a ray cast
    /// down onto the point meets another solid more than half a unit above its feet. Switched-off
    /// points leave get.
    /// </summary>
    public static void EraseWalledPoints(TileSystem utilSystem)
    {
        if (utilSystem == null) return;

        for (int i = get.Count - 1; i >= 0; i--)
        {
            SpawnPoint point = get[i];
            if (point == null)
            {
                get.RemoveAt(i);
                continue;
            }
            if (point.GetComponentInParent<TileSystem>() != utilSystem) continue;

            RaycastHit hit;
            Vector3 top = point.transform.position + Vector3.up * 10f;
            if (Physics.Raycast(top, Vector3.up * -1f, out hit, 9.5f, Physics.DefaultRaycastLayers)
                && hit.collider.GetComponentInParent<SpawnPoint>() != point)
            {
                point.gameObject.SetActive(false);
            }
        }
    }
}
