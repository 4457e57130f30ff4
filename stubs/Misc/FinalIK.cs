// Stand-in for Final IK's AimIK (RootMotion.FinalIK): plain stand-in, a component with no behaviour (the game only declares a field of it).
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>Turns a bone chain to aim at a target. Nothing here animates.</summary>
    public class AimIK : MonoBehaviour
    {
    }
}
