// Stand-in for Dynamic Bone (DynamicBone): plain stand-in, a component with no behaviour (the game only switches it on and off).
using UnityEngine;

/// <summary>Springy secondary motion of bones. Nothing here animates.</summary>
public class DynamicBone : MonoBehaviour
{
}
