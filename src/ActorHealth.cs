using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An actor's health. Damage names its attacker; an attacking actor of the same Team does no
/// damage. At zero health the actor is marked Dead, DeathAction fires, the attacker's attack hears
/// of the kill, and the actor is recycled. Every enabled health is listed in HealthActors.
/// </summary>
public class ActorHealth : MonoBehaviour
{
    public static List<ActorHealth> HealthActors = new List<ActorHealth>();

    // Health on every (re)enable.
    public int MaxHealth = 100;
    [HideInInspector] public int CurrentHealth;

    [HideInInspector] public float lastTimeHit = float.NegativeInfinity;
    [HideInInspector] public Transform lastAttacker;

    // The int is the attacker's Team, -1 when the attacker is no actor.
    [HideInInspector] public HealthEvent HurtAction = new HealthEvent();
    [HideInInspector] public HealthEvent DeathAction = new HealthEvent();
    [HideInInspector] public HealthEvent StunAction = new HealthEvent();
    [HideInInspector] public HealthEvent HealAction = new HealthEvent();
    // Damage amounts: every hit, and hits from actors only.
    [HideInInspector] public MyIntEvent TookDamageAction = new MyIntEvent();
    [HideInInspector] public MyIntEvent TookDamageByActorAction = new MyIntEvent();

    ActorController _actorController;

    public ActorController actorController
    {
        get
        {
            if (_actorController == null)
            {
                _actorController = GetComponent<ActorController>();
                if (_actorController == null)
                {
                    _actorController = GetComponentInParent<ActorController>();
                }
            }
            return _actorController;
        }
    }

    void OnEnable()
    {
        CurrentHealth = MaxHealth;
        lastTimeHit = float.NegativeInfinity;
        lastAttacker = null;
        if (actorController != null)
        {
            actorController.actorState = ActorState.Alive;
        }

        if (!HealthActors.Contains(this))
        {
            HealthActors.Add(this);
        }
    }

    void OnDisable()
    {
        HealthActors.Remove(this);

        // Listeners are added again by their owners on each spawn or enable, so a pooled actor
        // does not fire one more time per reuse.
        if (!ResourcesManager.isShuttingDown)
        {
            HurtAction.RemoveAllListeners();
            DeathAction.RemoveAllListeners();
            StunAction.RemoveAllListeners();
            HealAction.RemoveAllListeners();
            TookDamageAction.RemoveAllListeners();
            TookDamageByActorAction.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Takes amount from the health, as dealt by attacker, and returns whether it was taken. Refused
    /// while dead, for a missing attacker (the world deals damage through GameManager's transform),
    /// and for an attacker actor of this actor's Team (itself included).
    /// </summary>
    public bool TakeDamage(int amount, Transform attacker)
    {
        if (amount <= 0 || attacker == null || CurrentHealth <= 0) return false;
        if (actorController != null && actorController.actorState == ActorState.Dead) return false;

        // GetComponent also finds an attacker that died while its shot was flying.
        ActorController attackerActor = attacker.GetComponent<ActorController>();
        if (attackerActor == null)
        {
            attackerActor = attacker.GetComponentInParent<ActorController>();
        }
        if (attackerActor != null && actorController != null && attackerActor.Team == actorController.Team)
        {
            return false;
        }

        CurrentHealth = Mathf.Max(0, CurrentHealth - amount);
        lastTimeHit = Time.time;
        lastAttacker = attacker;

        int attackerTeam = attackerActor != null ? attackerActor.Team : -1;
        HurtAction.Invoke(this, attacker, attackerTeam);
        TookDamageAction.Invoke(amount);
        if (attackerActor != null)
        {
            TookDamageByActorAction.Invoke(amount);
        }

        if (CurrentHealth <= 0)
        {
            Die(attacker, attackerActor, attackerTeam);
        }
        return true;
    }

    void Die(Transform attacker, ActorController attackerActor, int attackerTeam)
    {
        if (actorController != null)
        {
            actorController.actorState = ActorState.Dead;
        }

        DeathAction.Invoke(this, attacker, attackerTeam);

        if (attackerActor != null && attackerActor.actorAttack != null)
        {
            attackerActor.actorAttack.InvokeAttackKilled(this);
        }

        GameObject actorObject = actorController != null ? actorController.gameObject : gameObject;
        actorObject.Recycle();
    }
}
