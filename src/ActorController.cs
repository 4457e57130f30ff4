/*
 * Registers each enabled actor in the static Actors list and in ActorDictionary, keyed by its
 * transform, so other code can turn a hit or seen Transform into its controller; OnDisable removes
 * it again. The component getters get their references once through Initialize, which runs from
 * Awake, OnEnable or the first getter access. The init flag makes later calls return at once
 * without searching again.
 */
using UnityEngine;
using System.Collections.Generic;
using Panda;

public class ActorController : MonoBehaviour
{

	public static List<ActorController> Actors = new List<ActorController>();
	public static Dictionary<Transform, ActorController> ActorDictionary = new Dictionary<Transform, ActorController>();

	ActorMovement _actorMovement;
	ActorInput _actorInput;
	ActorAttack _actorAttack;
	ActorGun _actorGun;
	ShaderColorHelper _shaderHelper;
	AnimatorHelper _animatorHelper;
	RertNavigation _rertNavigation;
    ActorHealth _actorHealth;

    public int Team = 0;
    public ActorState actorState = ActorState.Alive;

	public float lastAttacked
    {
        // Without an attack component, this reports a time 5 seconds ago.
        get { return actorAttack != null ? actorAttack.lastAttack : Time.time - 5f;}
    }

	public bool Attacking
    {
        // True if either the gun or the attack component is mid-attack. ActorGun derives from
        // ActorAttack, so GetComponent<ActorAttack> can return the gun itself, and both fields may
        // hold the same object.
        get {
            bool ret = false;
        	if (actorGun != null && actorGun.Attacking)
        		ret = true;
        	if (actorAttack != null && actorAttack.Attacking)
        		ret = true;
        	return ret;
        }
    }

	/// <summary>
	/// A getter for a missing component returns null each time, because Initialize does not search
	/// again after its first run.
	/// </summary>
	public ActorMovement actorMovement { get { if (_actorMovement == null) Initialize(); return _actorMovement; } }
	public ActorInput actorInput { get { if (_actorInput == null) Initialize();  return _actorInput; } }
	public ActorAttack actorAttack { get { if (_actorAttack == null) Initialize(); return _actorAttack; } }
	public ActorGun actorGun { get { if (_actorGun == null) Initialize(); return _actorGun; } }
	public ShaderColorHelper shaderHelper { get { if (_shaderHelper == null) Initialize(); return _shaderHelper; } }
	public AnimatorHelper animatorHelper { get { if (_animatorHelper == null) Initialize(); return _animatorHelper; } }
    public RertNavigation rertNavigation { get { if (_rertNavigation == null) Initialize(); return _rertNavigation; } }
	public ActorHealth actorHealth { get { if (_actorHealth == null) Initialize(); return _actorHealth; } }

    bool init = false;


	public virtual void OnEnable()
	{
		if (!Actors.Contains(this))
			Actors.Add(this);
		// Only an unregistered transform is added, so re-enabling does not create duplicates.
		if (!ActorDictionary.ContainsKey(this.transform))
			ActorDictionary[this.transform] = this;	
		
		// Re-enabling sets the actor back to Alive for reuse.
		actorState = ActorState.Alive;
        
		Initialize();
	}

	public virtual void OnDisable()
	{
		if (Actors.Contains(this))
			Actors.Remove(this);
		if (ActorDictionary.ContainsKey(this.transform))
			ActorDictionary.Remove(this.transform);
	}

	public virtual void Awake()
	{
		Initialize();
	}

    void Initialize()
    {
        if (init) return;
        init  = true;

		_rertNavigation = GetComponent<RertNavigation>();
        _shaderHelper = GetComponent<ShaderColorHelper>();
		_actorMovement = GetComponent<ActorMovement>();
		_actorInput = GetComponent<ActorInput>();
		_animatorHelper = GetComponent<AnimatorHelper>();
		_actorHealth = GetComponent<ActorHealth>();
		_actorAttack = GetComponent<ActorAttack>();
		_actorGun = GetComponent<ActorGun>();
		// Falls back to a child ActorAttack; reading the property here does not recurse because
		// init is already set.
		if (actorAttack == null)
		{
			_actorAttack = GetComponentInChildren<ActorAttack>();
		}
    }
	public virtual void Update() {}
}
