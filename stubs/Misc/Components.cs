// Stand-ins for Final IK's AimIK (RootMotion.FinalIK), Dynamic Bone (DynamicBone) and the Smear effect (Smear): plain stand-ins, components with no behaviour (the game only declares, switches on and off).
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class AimIK : MonoBehaviour
    {
    }
}

public class DynamicBone : MonoBehaviour
{
}

public class Smear : MonoBehaviour
{
}
