using System;
using UnityEngine;
using UnityEngine.Events;
using BitStrap;

/// <summary>
/// Moves an actor on the ground plane: walking at vel units per second, turning, and dashing.
/// Walls (colliders on wallMask that belong to no actor) block both; a blocked step slides along
/// the wall on whichever axis is still free.
/// </summary>
public class ActorMovement : MonoBehaviour
{
    [Serializable]
    public class DashSettings
    {
        // The running dash's speed; 0 when no dash runs.
        [HideInInspector] public float dashSpeed;
        public float startSpeed = 20f;
        // Speed lost per second; 20 at 80 gives a 0.25 s dash of 2.5 units.
        public float decay = 80f;
        // Seconds after a dash ends before the next may start.
        public float cooldown = 0.3f;
    }

    // Units per second; modifiers multiply it (AI actors roll their own).
    public float baseSpeed = 5f;
    public Modifiable<float> vel = new Modifiable<float>(5f, (a, b) => a * b);
    // Degrees per second for the turns that are not instant.
    public float rotateSpeed = 720f;

    public LayerMask wallMask = Physics.DefaultRaycastLayers;
    // Kept between the actor's centre and a wall.
    public float radius = 0.35f;
    // Height above the feet of the wall checks.
    public float rayHeight = 0.6f;

    public bool canMoveWhileAttacking = true;
    public DashSettings dashSet = new DashSettings();

    [HideInInspector] public UnityEvent DashStartedEvent = new UnityEvent();
    [HideInInspector] public UnityEvent DashEndedEvent = new UnityEvent();

    ActorController actorController;
    AnimatorHelper animatorHelper;
    Vector3 moveDirection;
    Vector3 dashDirection;
    float lastDashEnded = float.NegativeInfinity;

    void Awake()
    {
        actorController = GetComponent<ActorController>();
        animatorHelper = GetComponent<AnimatorHelper>();
        // Made afresh here: a copied Modifiable may lack its aggregate function.
        vel = new Modifiable<float>(baseSpeed, (a, b) => a * b);
    }

    void OnEnable()
    {
        dashSet.dashSpeed = 0f;
        moveDirection = Vector3.zero;
        lastDashEnded = float.NegativeInfinity;
    }

    void OnDisable()
    {
        if (!ResourcesManager.isShuttingDown)
        {
            DashStartedEvent.RemoveAllListeners();
            DashEndedEvent.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Walks along world x (h) and z (v); input longer than 1 is cut to 1. With lookWhereMove the
    /// actor turns toward where it walks.
    /// </summary>
    public void TryMovement(float h, float v, bool lookWhereMove, float multiplier)
    {
        Vector3 direction = new Vector3(h, 0f, v);
        if (direction.magnitude > 1f)
        {
            direction.Normalize();
        }
        float amount = direction.magnitude;
        moveDirection = direction;

        if (animatorHelper != null)
        {
            animatorHelper.speed = amount;
        }
        if (amount < 0.01f) return;

        if (lookWhereMove)
        {
            RotateTo(direction, false);
        }
        if (!canMoveWhileAttacking && actorController != null && actorController.Attacking) return;

        Move(direction / amount, vel.ModifiedValue * multiplier * amount * Time.deltaTime);
    }

    /// <summary>
    /// Turns around the vertical toward dir (its height is ignored), at once or by at most
    /// rotateSpeed * deltaTime degrees. The actor ends upright either way.
    /// </summary>
    public void RotateTo(Vector3 dir, bool instant)
    {
        dir.y = 0f;
        if (dir.sqrMagnitude < 0.0001f) return;
        dir.Normalize();

        Vector3 target = dir;
        if (!instant)
        {
            Vector3 forward = transform.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude > 0.0001f)
            {
                forward.Normalize();
                float angle = Vector3.Angle(forward, dir);
                float step = rotateSpeed * Time.deltaTime;
                if (angle > step)
                {
                    float sign = Mathf.Sign(Vector3.Cross(forward, dir).y);
                    target = Quaternion.AngleAxis(step * sign, Vector3.up) * forward;
                }
            }
        }
        transform.LookAt(transform.position + target);
    }

    /// <summary>
    /// Starts a dash the way the actor walks (or faces, when standing). Refused while a dash runs,
    /// during the cooldown after one, and when dead.
    /// </summary>
    public bool TryDash()
    {
        if (dashSet.dashSpeed > 0f) return false;
        if (Time.time < lastDashEnded + dashSet.cooldown) return false;
        if (actorController != null && actorController.actorState == ActorState.Dead) return false;

        if (moveDirection.sqrMagnitude > 0.0001f)
        {
            dashDirection = moveDirection.normalized;
        }
        else
        {
            dashDirection = transform.forward;
            dashDirection.y = 0f;
            if (dashDirection.sqrMagnitude < 0.0001f) return false;
            dashDirection.Normalize();
        }

        dashSet.dashSpeed = dashSet.startSpeed;
        DashStartedEvent.Invoke();
        return true;
    }

    /// <summary>
    /// One frame of the running dash: moves at dashSpeed, then slows it; it ends at exactly 0.
    /// </summary>
    public void Dash()
    {
        if (dashSet.dashSpeed <= 0f) return;

        Move(dashDirection, dashSet.dashSpeed * Time.deltaTime);

        dashSet.dashSpeed -= dashSet.decay * Time.deltaTime;
        if (dashSet.dashSpeed <= 0f)
        {
            dashSet.dashSpeed = 0f;
            lastDashEnded = Time.time;
            DashEndedEvent.Invoke();
        }
    }

    /// <summary>
    /// Moves distance along the flat unit direction, or along the free axis when a wall blocks.
    /// </summary>
    void Move(Vector3 direction, float distance)
    {
        if (distance <= 0f) return;

        if (!WallAhead(direction, distance))
        {
            transform.position += direction * distance;
            return;
        }

        Vector3 alongX = new Vector3(Mathf.Sign(direction.x), 0f, 0f);
        float distanceX = Mathf.Abs(direction.x) * distance;
        if (distanceX > 0.0001f && !WallAhead(alongX, distanceX))
        {
            transform.position += alongX * distanceX;
            return;
        }

        Vector3 alongZ = new Vector3(0f, 0f, Mathf.Sign(direction.z));
        float distanceZ = Mathf.Abs(direction.z) * distance;
        if (distanceZ > 0.0001f && !WallAhead(alongZ, distanceZ))
        {
            transform.position += alongZ * distanceZ;
        }
    }

    bool WallAhead(Vector3 direction, float distance)
    {
        Vector3 origin = transform.position + Vector3.up * rayHeight;
        float length = distance + radius;
        RaycastHit hit;

        // Colliders of actors (this one included) and of projectiles are passed through.
        for (int i = 0; i < 8 && length > 0f; i++)
        {
            if (!Physics.Raycast(origin, direction, out hit, length, wallMask)) return false;
            if (hit.collider.GetComponentInParent<ActorHealth>() == null
                && hit.collider.GetComponentInParent<ProjectileController>() == null)
            {
                return true;
            }
            float advance = hit.distance + 0.01f;
            origin = hit.point + direction * 0.01f;
            length -= advance;
        }
        return false;
    }
}
