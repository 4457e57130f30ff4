using UnityEngine;

/// <summary>
/// Builds the scenes in code, as a Unity scene would hold them: the objects and prefabs that the
/// game's scripts read, each with only the components and inspector values that they use.
/// </summary>
public static partial class Scene
{
    public static void BuildGame()
    {
        Camera();
    }

    public static void BuildEditor()
    {
        Camera();
    }

    static Camera Camera()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        return camera.GetComponent<Camera>();
    }
}
