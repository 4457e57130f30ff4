using UnityEngine;

/// <summary>
/// Spins its transform around the world's up axis, so a flat sprite (the reticle) turns in place.
/// </summary>
public class ConstantRotation : MonoBehaviour
{
    // Degrees per second.
    public float speed = 90f;

    void Update()
    {
        transform.rotation = Quaternion.AngleAxis(speed * Time.deltaTime, Vector3.up) * transform.rotation;
    }
}
