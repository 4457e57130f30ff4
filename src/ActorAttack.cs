/*
 * Base attack component that holds the cooldown, timing state and events; subclasses such as
 * ActorGun give it behaviour by overriding PrepareAttack, Attack and FixedUpdate, which do nothing
 * here. Start stamps lastAttack so the first attack waits out a cooldown, and OnDisable removes
 * event listeners unless ResourcesManager reports a shutdown.
 */
using UnityEngine;
using UnityEngine.Events;
using BitStrap;


/// <summary>
/// The (victim health, attacker transform, id) signature matches ActorAIHelper.OnHurt.
/// </summary>
[System.Serializable]
public class HealthEvent : UnityEvent<ActorHealth, Transform, int> { }
public class ActorAttack : MonoBehaviour
{

    [HideInInspector]
    public ActorController actorController;

    /// <summary>
    /// Modifiers combine by multiplication, so a 0.5 factor halves the cooldown; Start replaces the
    /// base value with baseCooldown.
    /// </summary>
    public Modifiable<float> cooldown = new Modifiable<float>(0.5f, (a, b) => a * b);
    protected bool _attacking = false;
    protected bool _attackingReleased = false;
    [HideInInspector]
    public float lastAttack = 0;
    public float baseCooldown;

    // Kind of like a grace period for game start
    protected float initializedTime = 0;

    [HideInInspector]
    public UnityEvent PrepareAttackEvent = new UnityEvent();
    public bool Attacking
    {
        get { return _attacking; }
    }

    public bool AttackingReleased
    {
        get { return _attackingReleased; }
    }

    [HideInInspector]
    public UnityEvent ReleaseAttackEvent = new UnityEvent();
    [HideInInspector]
    public HealthEvent AttackKilledEvent = new HealthEvent();

    // Use this for initialization
    public virtual void OnEnable()
    {
        // Reset on enable so a reused component does not start in the middle of an attack.
        _attacking = false;
        _attackingReleased = false;
    }
    public virtual void Start()
    {
        initializedTime = Time.time;
        lastAttack = Time.time; // initial cooldown

        cooldown.OriginalValue = baseCooldown;
        actorController = this.GetComponent<ActorController>();
        if (actorController == null)
        {
            actorController = this.GetComponentInParent<ActorController>();
        }
    }

    public virtual void PrepareAttack()
    {    // First part of the attack
    }

    public virtual void Attack(Vector3 dir, int id = 0)
    {
    }

    public virtual void FixedUpdate()
    {
    }

    protected virtual void OnDisable()
    {
        if (!ResourcesManager.isShuttingDown)
        {
            PrepareAttackEvent.RemoveAllListeners();
        }
        if (!ResourcesManager.isShuttingDown)
        {
            ReleaseAttackEvent.RemoveAllListeners();
        }
        if (!ResourcesManager.isShuttingDown)
        {
            AttackKilledEvent.RemoveAllListeners();
        }
    }

    public void InvokeAttackKilled(ActorHealth killed)
    {
        // Reports the kill with this transform as the attacker and -1 as the id.
        AttackKilledEvent.Invoke(killed, transform, -1);
    }
}
