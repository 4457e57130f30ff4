/*
 * Plays FMOD audio for one actor. In OnEnable it subscribes handlers to the health, movement,
 * attack and gun events of the ActorController on the same GameObject. Each handler plays a
 * one-shot at the actor's position, or at the projectile's position for projectile hits. One
 * charging instance is created in Awake, started by PrepareAttack and faded out by ReleaseAttack.
 * Each spawned projectile gets its own started instance attached to it and stored beside it in
 * ProjectileStates. That entry is stopped, released and removed when the projectile recycles or
 * when Update finds it destroyed or inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using FMOD.Studio;
using FMODUnity;

public class FmodHelper : MonoBehaviour
{
    [FMODUnity.EventRef] public string ActorStateEvent;
    /// <summary>
    /// Path of the looping event that ProjectileSpawned starts once for every projectile it is told
    /// about.
    /// </summary>
    [FMODUnity.EventRef] public string ProjectileStateEvent;

     private EventInstance ActorState;

    /// <summary>
    /// One entry per tracked projectile, pairing it with its running instance; entries leave only
    /// through RemoveProjectileFromProjectileStates, which also stops and releases the instance.
    /// </summary>
    private List<EventInstanceProjectile> ProjectileStates = new List<EventInstanceProjectile>();

    private EventInstance ChargingState;

    /// <summary>
    /// Path of the charge loop created once in Awake.
    /// </summary>
    [FMODUnity.EventRef] public string Charging;
    
    /// <summary>
    /// One-shot event paths; each handler below plays its own path at the actor's position when its
    /// event fires.
    /// </summary>
    [FMODUnity.EventRef] public string SpawnEvent;
    [FMODUnity.EventRef] public string HurtEvent;
    [FMODUnity.EventRef] public string HealEvent;
    [FMODUnity.EventRef] public string DeathEvent;
    [FMODUnity.EventRef] public string StunEvent;

    [FMODUnity.EventRef] public string DashStartedEvent;
    [FMODUnity.EventRef] public string DashEndedEvent;
    [FMODUnity.EventRef] public string PrepareAttackEvent;
    [FMODUnity.EventRef] public string ReleaseAttackEvent;

    /// <summary>
    /// These two play at the projectile's position, not the actor's.
    /// </summary>
    [FMODUnity.EventRef] public string ProjectileHitActorEvent;
    [FMODUnity.EventRef] public string ProjectileHitWallEvent;

    /// <summary>
    /// When set, handlers write the path they play to the Unity console.
    /// </summary>
    public bool Debugging;

    /// <summary>
    /// Set in Awake from this GameObject; OnEnable subscribes only to the parts of it that are
    /// non-null.
    /// </summary>
    public ActorController actorController;
    /// <summary>
    /// Stops sounds but releases none of them, so the charging instance can be started again after
    /// a later enable.
    /// </summary>
    public virtual void OnDisable()
    {
        StopAllActorEvents();
    }

    /// <summary>
    /// Only the charging instance is released here; projectile instances are released one by one as
    /// their entries are removed.
    /// </summary>
    void OnDestroy()
    {
        ChargingState.release();
    }

    /// <summary>
    /// Awake runs before OnEnable, so actorController is already looked up when OnEnable
    /// subscribes.
    /// </summary>
    public virtual void Awake()
    {
        actorController = GetComponent<ActorController>();

        // Created once per component and reused by every charge, through every enable; OnDestroy
        // releases it.
        ChargingState = FMODUnity.RuntimeManager.CreateInstance(Charging);
        // Attaching makes the 3D sound follow this transform, and the Rigidbody gives it the
        // actor's velocity.
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(ChargingState, GetComponent<UnityEngine.Transform>(), GetComponent<Rigidbody>());
    }

    public virtual void OnEnable ()
    {
        // Runs on every enable, not only the first, so each re-enable plays the spawn sound again.
        RuntimeManager.PlayOneShot(SpawnEvent, transform.position);
        
        // Listeners are added on every enable and never removed here: the events' owners clear
        // them when the actor is disabled, so an actor that is enabled again plays each sound once.
        if (actorController != null && actorController.actorHealth != null)
        {
            actorController.actorHealth.HurtAction.AddListener(Hurt);
            actorController.actorHealth.DeathAction.AddListener(Death);
            actorController.actorHealth.StunAction.AddListener(Stun);
            actorController.actorHealth.HealAction.AddListener(Heal);
        }
        if (actorController != null && actorController.actorMovement != null)
        {
            actorController.actorMovement.DashStartedEvent.AddListener(DashStarted);
            actorController.actorMovement.DashEndedEvent.AddListener(DashEnded);
        }
        if (actorController != null && actorController.actorAttack != null)
        {
            actorController.actorAttack.PrepareAttackEvent.AddListener(PrepareAttack);
            actorController.actorAttack.ReleaseAttackEvent.AddListener(ReleaseAttack);
        }

        // Only an attack component that is an ActorGun reports spawned projectiles.
        if (actorController != null && actorController.actorAttack != null && (actorController.actorAttack as ActorGun) != null)
        {
            var gun = actorController.actorAttack as ActorGun;
            if (gun != null)
            {
                gun.SpawnProjectileEvent.AddListener(ProjectileSpawned);
            }
        }
    }
    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited. Example: with three
    /// entries and entry 1 gone, removal moves entry 2 into slot 1, which was already checked. This
    /// catches projectiles destroyed or deactivated without firing ProjectileRecycle.
    /// </summary>
    public void Update()
    {
        if (ProjectileStates.Count > 0)
        {
            for (int i = ProjectileStates.Count - 1; i >= 0; i--)
            {
                var e = ProjectileStates[i];
                // Unity's overloaded == treats a destroyed projectile as null, so destroyed ones
                // are caught here as well.
                if (e.myProjectile == null || !ProjectileStates [i].myProjectile.gameObject.activeInHierarchy)
                {
                    RemoveProjectileFromProjectileStates(i);
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to the new projectile's hit and recycle events, then starts a looping instance
    /// attached to it and records the pair for later cleanup.
    /// </summary>
    public virtual void ProjectileSpawned(ProjectileController newProjectile)
    {
        if (newProjectile != null)
        {
            newProjectile.ProjectileHitActorEvent.AddListener(ProjectileHitActor);
            newProjectile.ProjectileHitWallEvent.AddListener(ProjectileHitWall);
            newProjectile.ProjectileRecycle.AddListener(ProjectileRecycle);
            EventInstance EventInstance = new EventInstance();
            EventInstance = RuntimeManager.CreateInstance(ProjectileStateEvent);
            EventInstance.start();
            RuntimeManager.AttachInstanceToGameObject(EventInstance, newProjectile.transform, newProjectile.rb);
            ProjectileStates.Add(new EventInstanceProjectile(EventInstance, newProjectile));
        }

    }

    /// <summary>
    /// Compares by reference and removes every match, so duplicate entries for the same projectile
    /// are all stopped and released.
    /// </summary>
    public virtual void ProjectileRecycle(ProjectileController proj)
    {
        for (int i = ProjectileStates.Count - 1; i >= 0; i--)
        {
            if (ProjectileStates[i].myProjectile == proj)
            {
                RemoveProjectileFromProjectileStates(i);
            }
        }
    }

    /// <summary>
    /// The index must be valid; both callers pass indices from backward loops over the list.
    /// </summary>
    public void RemoveProjectileFromProjectileStates(int index)
    {
        var e = ProjectileStates[index];
        // The looping sound is stopped before its instance is released.
        e.myEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        e.myEventInstance.release();
        ProjectileStates.RemoveAt(index);
    }

    /// <summary>
    /// The parameter is the projectile that hit, and the sound is placed at its position.
    /// </summary>
    public virtual void ProjectileHitActor(ProjectileController pos)
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + ProjectileHitActorEvent);
        }
        RuntimeManager.PlayOneShot(ProjectileHitActorEvent, pos.transform.position);
    }

    public virtual void ProjectileHitWall(ProjectileController pos)
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + ProjectileHitWallEvent);
        }
        RuntimeManager.PlayOneShot(ProjectileHitWallEvent, pos.transform.position);
    }

    public virtual void DashStarted()
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + DashStartedEvent);
        }
        RuntimeManager.PlayOneShot(DashStartedEvent, transform.position);
    }

    public virtual void DashEnded()
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + DashEndedEvent);
        }
        RuntimeManager.PlayOneShot(DashEndedEvent, transform.position);
    }

    /// <summary>
    /// Starts the charge loop that ReleaseAttack fades out.
    /// </summary>
    public virtual void PrepareAttack()
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + PrepareAttackEvent);
        }
        RuntimeManager.PlayOneShot(PrepareAttackEvent, transform.position);
        ChargingState.start();
    }

    /// <summary>
    /// Fades the charge loop out rather than cutting it.
    /// </summary>
    public virtual void ReleaseAttack()
    {
        RuntimeManager.PlayOneShot(ReleaseAttackEvent, transform.position);
        ChargingState.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + ReleaseAttackEvent);
        }
    }

    /// <summary>
    /// Parameters are unused; they exist to match the ActorHealth event signature, as in Heal, Stun
    /// and Hurt.
    /// </summary>
    public virtual void Death(ActorHealth aHealth, Transform aHealthAttacker, int attackerid)
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + DeathEvent);
        }
        RuntimeManager.PlayOneShot(DeathEvent, transform.position);
    }

    public virtual void Heal(ActorHealth aHealth, Transform aHealthAttacker, int attackerid)
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + HealEvent);
        }
        RuntimeManager.PlayOneShot(HealEvent, transform.position);
    }

    public virtual void Stun(ActorHealth aHealth, Transform aHealthAttacker, int attackerid)
    {
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + StunEvent);
        }
        RuntimeManager.PlayOneShot(StunEvent, transform.position);
    }

    /// <summary>
    /// Damage whose attacker transform is the GameManager's own transform plays no hurt sound.
    /// </summary>
    public virtual void Hurt(ActorHealth aHealth, Transform aHealthAttacker, int attackerid)
    {
        if (GameManager.instance != null && aHealthAttacker == GameManager.instance.transform)
        {
            return;
        }
        if (Debugging)
        {
            Debug.Log("[FMOD] Play: " + HurtEvent);
        }
        RuntimeManager.PlayOneShot(HurtEvent, transform.position);
    }

    /// <summary>
    /// IMMEDIATE cuts sounds without a fade. Instances are not released and entries stay in the
    /// list until Update or ProjectileRecycle removes them.
    /// </summary>
    private void StopAllActorEvents()
    {
        ActorState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        ChargingState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        foreach (EventInstanceProjectile e in ProjectileStates)
            e.myEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }
}

/// <summary>
/// Pairs a projectile's looping instance with the projectile it follows; the comparer below
/// compares by projectile only.
/// </summary>
public struct EventInstanceProjectile
{
    private static readonly IEqualityComparer<EventInstanceProjectile> MyProjectileComparerInstance = new MyProjectileEqualityComparer();

    public EventInstanceProjectile(EventInstance myEventInstance, ProjectileController myProjectile)
    {
        this.myEventInstance = myEventInstance;
        this.myProjectile = myProjectile;
    }
    public static IEqualityComparer<EventInstanceProjectile> MyProjectileComparer
    {
        get { return MyProjectileComparerInstance; }
    }

    public EventInstance myEventInstance;
    public ProjectileController myProjectile;

    private sealed class MyProjectileEqualityComparer : IEqualityComparer<EventInstanceProjectile>
    {
        public bool Equals(EventInstanceProjectile x, EventInstanceProjectile y)
        {
            return object.Equals(x.myProjectile, y.myProjectile);
        }

        public int GetHashCode(EventInstanceProjectile obj)
        {
            // Null projectiles hash to 0, matching Equals, which treats two null projectiles as
            // equal.
            return (obj.myProjectile != null ? obj.myProjectile.GetHashCode() : 0);
        }
    }
}
