using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shot. After startShoot it flies speed units per second; each frame a raycast covers the whole
/// step, so nothing is skipped however fast it goes. An actor of another team than the owner takes
/// damage (same-team actors are passed through); a wall stops it. Either recycles it, and so does
/// the end of its lifetime. Every enabled projectile is listed in Projectiles.
/// </summary>
public class ProjectileController : MonoBehaviour
{
    public static List<ProjectileController> Projectiles = new List<ProjectileController>();

    [HideInInspector] public ActorAttack owner;
    // The attacker named to the health it hits.
    [HideInInspector] public Transform Owner;
    [HideInInspector] public Rigidbody rb;

    public int damage = 10;
    // Units per second; startShoot sets it.
    public float speed;
    // Seconds before an unspent shot is recycled.
    public float lifeTime = 3f;
    // Colliders here that belong to no actor stop the shot as walls.
    public LayerMask wallMask = Physics.DefaultRaycastLayers;

    [HideInInspector] public MyIntEvent DidDamageEvent = new MyIntEvent();
    [HideInInspector] public UProjectileEvent ProjectileHitActorEvent = new UProjectileEvent();
    [HideInInspector] public UProjectileEvent ProjectileHitWallEvent = new UProjectileEvent();
    [HideInInspector] public UProjectileEvent ProjectileRecycle = new UProjectileEvent();

    Vector3 direction;
    Vector3 tail;
    float shotTime;
    bool flying;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        flying = false;
        shotTime = Time.time;
        if (!Projectiles.Contains(this))
        {
            Projectiles.Add(this);
        }
    }

    void OnDisable()
    {
        Projectiles.Remove(this);
        flying = false;
        if (ResourcesManager.isShuttingDown) return;

        // However it ends (hit, lifetime, or a cleanup recycling it), listeners hear of it once,
        // then lose their hold: each new shot gets its own listeners.
        ProjectileRecycle.Invoke(this);
        DidDamageEvent.RemoveAllListeners();
        ProjectileHitActorEvent.RemoveAllListeners();
        ProjectileHitWallEvent.RemoveAllListeners();
        ProjectileRecycle.RemoveAllListeners();
        owner = null;
        Owner = null;
    }

    public void startShoot(Vector3 dir, float speed)
    {
        // Shots fly level, whatever the shooter's tilt.
        dir.y = 0f;
        if (dir.sqrMagnitude < 0.0001f)
        {
            dir = transform.forward;
        }
        direction = dir.normalized;
        // The first step is cast from the shooter, so a foe standing closer than the muzzle is hit.
        tail = Owner != null ? new Vector3(Owner.position.x, transform.position.y, Owner.position.z) : transform.position;
        this.speed = speed;
        shotTime = Time.time;
        flying = true;
    }

    void Update()
    {
        if (!flying) return;

        if (Time.time - shotTime >= lifeTime)
        {
            gameObject.Recycle();
            return;
        }

        float step = speed * Time.deltaTime;
        if (step <= 0f) return;

        Vector3 origin = tail;
        float left = step + Vector3.Distance(tail, transform.position);
        RaycastHit hit;

        for (int i = 0; i < 16 && left > 0f; i++)
        {
            if (!Physics.Raycast(origin, direction, out hit, left, Physics.DefaultRaycastLayers)) break;

            ActorHealth target = hit.collider.GetComponentInParent<ActorHealth>();
            if (target != null)
            {
                // TakeDamage refuses the owner's team (and the dead): the shot flies on.
                if (target.TakeDamage(damage, Owner))
                {
                    transform.position = hit.point;
                    DidDamageEvent.Invoke(damage);
                    ProjectileHitActorEvent.Invoke(this);
                    gameObject.Recycle();
                    return;
                }
            }
            else if (hit.collider.GetComponentInParent<ProjectileController>() == null
                     && Get.IsInLayerMask(hit.collider.gameObject, wallMask))
            {
                transform.position = hit.point;
                ProjectileHitWallEvent.Invoke(this);
                gameObject.Recycle();
                return;
            }

            float advance = hit.distance + 0.01f;
            origin = hit.point + direction * 0.01f;
            left -= advance;
        }

        transform.position += direction * step;
        tail = transform.position;
    }
}
