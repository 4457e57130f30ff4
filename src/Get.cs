using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Static helpers shared by the game's scripts: time intervals, distances and directions, ranges,
/// random picks, canvas fades, rich-text tags and the JSON colour format of the character shader.
/// </summary>
public static class Get
{
    // Gradient keys of the colour JSON and the shader colours they set, in the order Eyes (G1),
    // Skin (G2), Clothing (G3), Details (G6).
    static readonly string[] gradientKeys = { "G1", "G2", "G3", "G6" };
    static readonly string[] gradientProperties = { "_Eyes", "_Skin", "_Clothing", "_Details" };

    #region time
    public static bool IntervalElapsedSince(float since, float interval)
    {
        return Time.time - since >= interval;
    }

    /// <summary>
    /// Real time, so the interval also passes while the game is paused with timeScale at 0.
    /// </summary>
    public static bool PauseIndependentIntervalElapsedSince(float since, float interval)
    {
        return Time.realtimeSinceStartup - since >= interval;
    }
    #endregion

    #region positions
    public static float DistanceTo(Vector3 from, Vector3 to) { return Vector3.Distance(from, to); }
    public static float DistanceTo(Transform from, Vector3 to) { return Vector3.Distance(from.position, to); }
    public static float DistanceTo(Transform from, Transform to) { return Vector3.Distance(from.position, to.position); }

    public static Vector3 DirectionTo(Vector3 from, Vector3 to) { return (to - from).normalized; }
    public static Vector3 DirectionTo(Transform from, Vector3 to) { return DirectionTo(from.position, to); }
    public static Vector3 DirectionTo(Transform from, Transform to) { return DirectionTo(from.position, to.position); }

    public static Vector3 Above(this Vector3 position, float height) { return position + Vector3.up * height; }
    public static Vector3 Above(this Transform transform, float height) { return Above(transform.position, height); }

    public static bool IsInRange(Vector3 a, Vector3 b, float range) { return Vector3.Distance(a, b) <= range; }
    public static bool IsInRange(Transform a, Transform b, float range) { return IsInRange(a.position, b.position, range); }

    public static bool IsInRangeIgnoreY(Transform a, Transform b, float range)
    {
        Vector3 flat = a.position - b.position;
        flat.y = 0;
        return flat.magnitude <= range;
    }

    /// <summary>
    /// True when nothing on the mask stands between the two points.
    /// </summary>
    public static bool ClearViewTo(Vector3 from, Vector3 to, LayerMask mask)
    {
        return !Physics.Linecast(from, to, mask);
    }

    public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { return Vector3.Lerp(from, to, t); }
    #endregion

    #region objects
    public static T GetRandom<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0) return default(T);
        return list[Random.Range(0, list.Count)];
    }

    public static Transform GetMostParent(Transform transform)
    {
        while (transform.parent != null) transform = transform.parent;
        return transform;
    }

    public static GameObject[] GetChildrenGameObjects(this Transform parent)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in parent) children.Add(child.gameObject);
        return children.ToArray();
    }

    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform) SetLayerRecursively(child.gameObject, layer);
    }

    public static bool IsInLayerMask(GameObject gameObject, LayerMask mask)
    {
        return (mask.value & (1 << gameObject.layer)) != 0;
    }

    public static void SetEmission(ParticleSystem system, bool on)
    {
        if (system == null) return;
        ParticleSystem.EmissionModule emission = system.emission;
        emission.enabled = on;
    }

    public static void SetEmission(ParticleSystem[] systems, bool on)
    {
        if (systems == null) return;
        foreach (ParticleSystem system in systems) SetEmission(system, on);
    }

    /// <summary>
    /// Drops destroyed objects and null entries.
    /// </summary>
    public static void RemoveNullEntries<T>(this List<T> list) where T : class
    {
        list.RemoveAll(entry => entry == null || (entry is Object unityObject && unityObject == null));
    }

    /// <summary>
    /// Drops entries whose object is no longer active, such as recycled actors.
    /// </summary>
    public static void RemoveHiddenEntries<T>(this List<T> list) where T : Component
    {
        list.RemoveAll(entry => entry == null || !entry.gameObject.activeInHierarchy);
    }
    #endregion

    #region ui
    /// <summary>
    /// Tweens the group's alpha; it takes clicks only while it is visible.
    /// </summary>
    public static void FadeCanvasGroup(CanvasGroup group, float alpha, float duration)
    {
        group.DOKill();
        group.interactable = alpha > 0;
        group.blocksRaycasts = alpha > 0;
        group.DOFade(alpha, duration).SetUpdate(UpdateType.Normal, true);
    }

    public static void FadeCanvasGroup(CanvasGroup group, float alpha, bool instant)
    {
        if (!instant)
        {
            FadeCanvasGroup(group, alpha, 0.25f);
            return;
        }
        group.DOKill();
        group.alpha = alpha;
        group.interactable = alpha > 0;
        group.blocksRaycasts = alpha > 0;
    }

    public static string ColorString(string text, Color color)
    {
        return "<color=#" + ColorHex(color) + ">" + text + "</color>";
    }

    public static string Sized(string text, int size)
    {
        return "<size=" + size + ">" + text + "</size>";
    }

    static string ColorHex(Color color)
    {
        return ((int)(Mathf.Clamp01(color.r) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(color.g) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(color.b) * 255)).ToString("X2");
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    public static Color ColorTo(this Color from, Color to, float t)
    {
        return Color.Lerp(from, to, t);
    }
    #endregion

    #region colour json
    /// <summary>
    /// Reads Color.ToString's "RGBA(1.000, 0.000, 0.000, 1.000)" text back into a colour.
    /// </summary>
    public static Color ColorFromString(string text)
    {
        if (string.IsNullOrEmpty(text)) return Color.white;
        string[] parts = text.Replace("RGBA(", string.Empty).Replace(")", string.Empty).Split(',');
        float[] values = { 1, 1, 1, 1 };
        for (int i = 0; i < parts.Length && i < 4; i++)
        {
            float.TryParse(parts[i].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i]);
        }
        return new Color(values[0], values[1], values[2], values[3]);
    }

    public static JSONObject ColorStringToJson(string json)
    {
        return new JSONObject(json);
    }

    /// <summary>
    /// Sets the material's gradient colours from the colour JSON; locked groups keep theirs.
    /// </summary>
    public static void SetGradientsFromText(Material material, string json, bool lockSkin, bool lockClothing, bool lockDetails, bool lockEyes)
    {
        if (material == null || string.IsNullOrEmpty(json) || json.Length <= 5) return;
        JSONObject colors = ColorStringToJson(json);
        bool[] locked = { lockEyes, lockSkin, lockClothing, lockDetails };
        for (int i = 0; i < gradientKeys.Length; i++)
        {
            if (locked[i]) continue;
            if (colors[gradientKeys[i] + "_1"] != null)
                material.SetColor(gradientProperties[i] + "Start", ColorFromString(colors[gradientKeys[i] + "_1"].str));
            if (colors[gradientKeys[i] + "_2"] != null)
                material.SetColor(gradientProperties[i] + "End", ColorFromString(colors[gradientKeys[i] + "_2"].str));
        }
    }
    #endregion
}
