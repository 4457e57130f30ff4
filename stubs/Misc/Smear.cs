// Stand-in for the Smear motion-smear effect (Smear): plain stand-in, a component with no behaviour (the game only switches it off).
using UnityEngine;

/// <summary>Smears a moving mesh's material along its motion. Nothing here renders.</summary>
public class Smear : MonoBehaviour
{
}
