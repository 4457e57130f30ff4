// Stand-in for Unity's engine (UnityEngine): Gradient, which the scripts only declare for debug drawing.
namespace UnityEngine
{
    [System.Serializable]
    public class Gradient
    {
    }
}
