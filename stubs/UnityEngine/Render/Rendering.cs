// Stand-in for Unity's engine (UnityEngine.Rendering): the blend and cull settings' values.
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10,
    }

    public enum CullMode
    {
        Off = 0,
    }
}
