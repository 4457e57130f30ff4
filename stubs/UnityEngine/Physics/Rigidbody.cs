// Stand-in for Unity's engine (UnityEngine): a plain Rigidbody component, no simulation.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
