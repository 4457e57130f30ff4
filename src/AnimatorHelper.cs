using UnityEngine;

/// <summary>
/// The actor's animation driver. There are no clips, so it keeps the parameters an animator would
/// read: movement speed, the blend-tree direction relative to the facing, and the attack state.
/// </summary>
public class AnimatorHelper : MonoBehaviour
{
    [HideInInspector] public float speed;
    [HideInInspector] public Vector2 blendDirection;
    [HideInInspector] public bool attacking;
    [HideInInspector] public float lastReleaseTime;

    void OnEnable()
    {
        speed = 0f;
        blendDirection = Vector2.zero;
        attacking = false;
    }

    public void StartAttack()
    {
        attacking = true;
    }

    public void ReleaseAttack()
    {
        attacking = false;
        lastReleaseTime = Time.time;
    }

    /// <summary>
    /// Turns world input (h along x, v along z) into the actor's own frame: x is strafing right,
    /// y is moving forward. Facing north and moving east gives (1, 0).
    /// </summary>
    public Vector2 GetDirectionForBlendtree(float h, float v)
    {
        Vector3 move = new Vector3(h, 0f, v);
        Vector3 forward = transform.forward;
        forward.y = 0f;
        if (forward.sqrMagnitude < 0.0001f)
        {
            forward = Vector3.forward;
        }
        forward.Normalize();
        Vector3 right = Vector3.Cross(Vector3.up, forward);

        blendDirection = new Vector2(Vector3.Dot(move, right), Vector3.Dot(move, forward));
        speed = Mathf.Clamp01(move.magnitude);
        return blendDirection;
    }
}
