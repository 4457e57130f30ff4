using UnityEngine;

/// <summary>
/// The input an actor reads: movement axes and the attack and dash buttons. The base reads no
/// device; PlayerInput fills these from the player's controller.
/// </summary>
public class ActorInput : MonoBehaviour
{
    [HideInInspector] public float h;
    [HideInInspector] public float v;
    [HideInInspector] public bool attackButton;
    [HideInInspector] public bool dashButton;
    // Seconds the attack button has been held, scaled by the reader.
    [HideInInspector] public float amountAttackButtonHeld;

    public bool canAcceptInput = true;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    protected virtual void OnEnable()
    {
        // A pooled actor comes back without the input it had when it was recycled.
        h = 0f;
        v = 0f;
        attackButton = false;
        dashButton = false;
        amountAttackButtonHeld = 0f;
    }

    protected virtual void OnDisable()
    {
    }
}
