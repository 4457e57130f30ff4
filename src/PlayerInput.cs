/*
 * Reads Rewired player 0 and the mouse each frame to drive a player actor's moving, aiming,
 * attacking and dashing. Update rescales the move stick past a dead zone, then AttemptMovement
 * moves or dashes and turns the actor, and the attack and dash checks fire after their cooldowns.
 * A red reticle follows the mouse on the ground plane; it fades in when the mouse moves and fades
 * out when the mouse sits still or input switches away from the gamepad. lastGamepad,
 * lastGamepadTime and lastTimeMovedMouse decide whether lookAtPosition aims at the reticle or
 * along the aim stick.
 */
using UnityEngine;
using RootMotion.FinalIK;
using DG.Tweening;

public class PlayerInput : ActorInput
{
    /// <summary>
    /// Assigned in Start; Update does nothing while it is null.
    /// </summary>
    public Rewired.Player input;
    public PlayerController pController;

    public bool useReticle = false;
    public SpriteRenderer reticle;
    private bool reticleActive;
    private Vector3 lastMousePos;
    private float lastMouseCheck;
    private float lastButtonTime;
	public Transform aimerTransform;
	private AimIK aimIk;
	private float lastTimeUsedJoysticks;
    private Vector3 lastStickInput;

    bool lookWhereMove;

    Vector3 aimStickInput;

    private bool _lastGamepad;
    /// <summary>
    /// Going from true to false fades the reticle out; any other change only stores the value.
    /// </summary>
    private bool lastGamepad
    {
        get
        {
            return _lastGamepad;
        }
        set
        {
            if (!value && _lastGamepad)
            {
                fadeOutReticle();
            }

            _lastGamepad = value;
        }
    }
    /// <summary>
    /// GetMouseInput waits 0.4 s after this time before it lets mouse movement bring the reticle
    /// back.
    /// </summary>
    private float lastGamepadTime;
    Vector3 lastDirectionController;
    Vector3 lookstickInput;
    private float lastDashTime;
    private Vector3 lastAttackPos;
    private float lastTimeMovedMouse;
    private float lastActiveMouseCheck;
    private Vector3 lastActiveMousePos;

    // Use this for initialization
    protected override void Awake ()
    {
	}

    /// <summary>
    /// Setup is in Start, not Awake; until Start runs, input is null and Update returns early.
    /// </summary>
    protected override void Start()
    {
        pController = GetComponent<PlayerController>();
        attackButton = false;
        input = Rewired.ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (!canAcceptInput || input == null) { return; }
        if (pController && pController.actorMovement)
        {
            // Past the dead zone, the magnitude is rescaled to start at 0. Example: a raw
            // magnitude of 0.625 becomes (0.625 - 0.25) / 0.75 = 0.5, and full tilt stays 1.
            var deadZone = 0.25f;
            Vector3 normalInput = new Vector3(input.GetAxis("Horizontal") ,input.GetAxis("Vertical") );
            aimStickInput = new Vector3(input.GetAxis("AimHorizontal"), input.GetAxis("AimVertical"));
            if (Get.DistanceTo (aimStickInput, lastStickInput) > 0.02f) {
                lastTimeUsedJoysticks = Time.time;
            }
            lastStickInput = aimStickInput;

            if (normalInput.magnitude < deadZone)
                normalInput = Vector2.zero;
            else
                normalInput = normalInput.normalized * ((normalInput.magnitude - deadZone) / (1f - deadZone));
            // While paused, Update returns here, so neither movement nor the attack and dash
            // checks run.
            if (Time.timeScale == 0f) { return; }
            AttemptMovement(normalInput, aimStickInput);
        }
        checkForAttackButton();
        checkForDashButton();
    }

    /// <summary>
    /// Holding time grows by 1.25 per second; for example, 0.8 s held gives 1.0. It drops back to 0
    /// as soon as both buttons are up.
    /// </summary>
    public override void FixedUpdate()
    {
        if (input != null && (input.GetButton("Attack") || Input.GetMouseButton(0)))
        {
            amountAttackButtonHeld = amountAttackButtonHeld + Time.deltaTime * 1.25f;
        } else {
            amountAttackButtonHeld = 0;
        }
    }

    void checkForAttackButton()
    {
        attackButton = input.GetButton("Attack");	
        TestForGamepad();
        // The left mouse button counts only while the reticle is in use and the Attack action is
        // not held; mouse-driven attacks mark input as not gamepad.
        if (useReticle && !attackButton) {
            attackButton = Input.GetMouseButton(0);
            if (attackButton)
            {
                lastGamepad = false;
            }
            lastTimeMovedMouse = Time.time;
        }
        // Attacks only when not already attacking and the cooldown since lastAttack has elapsed.
        if (attackButton && pController != null && pController.actorAttack != null && !pController.actorAttack.Attacking && Get.IntervalElapsedSince(pController.actorAttack.lastAttack, pController.actorAttack.cooldown)) {
            var s = input.GetCurrentInputSources("Attack");
            // If there are several sources, lastGamepad ends as the type of the last one.
            for (int i = 0; i < s.Count; i++) {
                lastGamepad = s[i].controllerType == Rewired.ControllerType.Joystick;	
                if (lastGamepad) {
                    lastGamepadTime = Time.time;
                }
            }
            // The snapshot is passed as forceGamepad, so an attack from a gamepad aims along the
            // stick rather than at the reticle.
            var l = lastGamepad;
            // The attack fires only with no movement component, a dash speed of at most 0.1, or
            // canMoveWhileAttacking; the turn below happens either way.
            if (!pController.actorMovement || pController.actorMovement.dashSet.dashSpeed <= 0.1f || pController.actorMovement.canMoveWhileAttacking)
            {
                    pController.actorAttack.Attack(Get.DirectionTo(transform, lookAtPosition(l)), 0);
            }
            if (pController.actorMovement)
                pController.actorMovement.RotateTo(Get.DirectionTo(transform, lookAtPosition(l)), true);
		}
	}

    /// <summary>
    /// If there are no sources, lastGamepad and lastGamepadTime keep their old values.
    /// </summary>
    private void TestForGamepad ()
    {
        var s = input.GetCurrentInputSources("Horizontal");
        for (int i = 0; i < s.Count; i++) {
            lastGamepad = s[i].controllerType == Rewired.ControllerType.Joystick;	
            if (lastGamepad) {
                lastGamepadTime = Time.time;
            }
        }

    }

	/// <summary>
	/// Aims at the reticle when it is visible (alpha above 0.1), the mouse moved after the last
	/// gamepad use, and the gamepad is neither current nor forced. Otherwise it returns a point 0.7
	/// above the actor plus 3 units along the aim stick, mapped from XY onto XZ. It uses the facing
	/// direction instead when the stick is below 0.3, or below 0.2 without a gamepad.
	/// </summary>
	private Vector3 lookAtPosition(bool forceGamepad = false) {
		bool pressedTriggers = reticle != null && lastGamepadTime < lastTimeMovedMouse && !lastGamepad && reticle.color.a > 0.1f && !forceGamepad;
        lookstickInput = aimStickInput;
        lookstickInput.z = lookstickInput.y; lookstickInput.y = 0;
        if (!lastGamepad && !pressedTriggers && aimStickInput.magnitude < 0.2f) {
            return Get.Above(transform.position, 0.7f) + transform.forward * 3;
        }
		return !pressedTriggers ? 
			Get.Above(transform.position, 0.7f) + ( lookstickInput.magnitude > 0.3f ? lookstickInput : transform.forward) * 3:
			Get.Above (reticle.transform.position, 0.7f);
	}
    
    /// <summary>
    /// Dashes at most once per 0.7 s; lastDashTime moves only when TryDash succeeds, so a refused
    /// dash can be tried again next frame.
    /// </summary>
    void checkForDashButton() {
        dashButton = input.GetButtonDown("Dash") || Input.GetMouseButtonDown(1);
        if (Get.IntervalElapsedSince(lastDashTime, 0.7f) && dashButton) {
            if (pController.actorMovement.TryDash ()) {
                lastDashTime = Time.time;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Forced on at every enable, so a value set in the inspector is overwritten.
        useReticle = true;

        if (useReticle && !reticle)
        {
            SpawnReticle();
        }
    }

    void AttemptMovement(Vector2 stickInput, Vector2 _aimStickInput)
    {
        h = stickInput.x;
        v = stickInput.y;
        if (reticle)
        {
            GetMouseInput();
        }

            // While dash speed is nonzero, the dash continues instead of normal movement.
            if (pController.actorMovement.dashSet.dashSpeed == 0)
            {
                // Reads as (attacked within 0.8 s and not on gamepad) or (aim stick pushed): the
                // actor then faces the aim point; otherwise it faces where it moves.
                if (!Get.IntervalElapsedSince (pController.lastAttacked, 0.8f) && !lastGamepad || _aimStickInput.magnitude > 0.05f ) {
                    lookWhereMove = false;
					pController.actorMovement.RotateTo (Get.DirectionTo (transform, lookAtPosition()), false);
				} else {
					lookWhereMove = true;
				}
                pController.actorMovement.TryMovement(h, v, lookWhereMove, 1f);
                if (pController.animatorHelper != null)
                {
                    pController.animatorHelper.GetDirectionForBlendtree(h, v);
                }
            }
            else
            {
                pController.actorMovement.Dash();
            }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (useReticle) {
			useReticle = false;
			if (reticle != null) {
				// Destroys the reticle's parent, or the reticle itself when it has none, as
				// SpawnReticle makes it.
				Destroy(reticle.transform.parent != null ? reticle.transform.parent.gameObject : reticle.gameObject);
				reticle = null;
			}
        }
    }

    /// <summary>
    /// While the reticle is shown, two timers run: every 10 s, idleness fades it out, and every 0.5
    /// s a move of more than 1 pixel refreshes lastTimeMovedMouse. While it is hidden, the mouse is
    /// checked every 0.15 s, but only 0.4 s after the last gamepad use; moving it more than 0.2
    /// pixels fades the reticle to alpha 0.3 over 0.2 s.
    /// </summary>
    void GetMouseInput()
    {
        if (reticleActive)
        {
            // Every 10 seconds the reticle fades out if the mouse moved no more than 0.04 since
            // the last check.
            if (Get.IntervalElapsedSince(lastMouseCheck, 10)) {
                if (Get.IsInRange(Input.mousePosition, lastMousePos, 0.04f))
                {
                    fadeOutReticle();
                }
                lastMousePos = Input.mousePosition;
                lastMouseCheck = Time.time;
            }
            if (Get.IntervalElapsedSince(lastActiveMouseCheck, 0.5f)) {
                if (!Get.IsInRange(Input.mousePosition, lastActiveMousePos, 1)) {
                    lastTimeMovedMouse = Time.time;
                }
                lastActiveMousePos = Input.mousePosition;
                lastActiveMouseCheck = Time.time;
            }
        }
        else
        {
			if (Get.IntervalElapsedSince (lastMouseCheck, 0.15f) && Get.IntervalElapsedSince(lastGamepadTime, 0.4f)) {
                if (!Get.IsInRange(Input.mousePosition, lastMousePos, 0.2f))
                {
                    reticleActive = true;
                    reticle.DOKill();
                    reticle.DOFade(0.3f, 0.2f);
                    lastTimeMovedMouse = Time.time;
                }
                lastMousePos = Input.mousePosition;
                lastMouseCheck = Time.time;
            }
        }
        if (reticleActive) {
            ReticleMove();
            Vector3 move = Get.DirectionTo (transform, reticle.transform);
            // Holding the middle button overrides the stick and moves toward the reticle, using
            // the direction's x and z.
            if (Input.GetMouseButton(2)) {
                h = move.x;
                v = move.z;
            }
        }

    }

    void fadeOutReticle()
    {
        reticleActive = false;
        // DOKill stops any running fade so a fade-in still in progress cannot override this
        // fade-out.
        reticle.DOKill();
        reticle.DOFade(0, 0.5f);
    }

    /// <summary>
    /// The reticle starts fully transparent and laid flat by a 90° turn about X. lastMousePos is
    /// reset so the first check compares against the current mouse position.
    /// </summary>
    void SpawnReticle()
    {
        if(reticle) { return; }
        GameObject reticleGO = new GameObject();
        reticleGO.name = "Reticle";
        reticle = reticleGO.AddComponent<SpriteRenderer>();
        reticle.transform.localScale = Vector3.one * 0.26f;
        reticle.gameObject.AddComponent<ConstantRotation>();
        reticle.sprite = ResourcesManager.get.reticleSprite;
        reticle.color = Color.red;
        reticle.transform.Rotate(90,0 ,0);
        reticle.DOFade(0, 0);
        reticleActive = false;
        lastMousePos = Input.mousePosition;
        lastMouseCheck = Time.time;
    }

    void ReticleMove()
    {
        if (!reticle)
        {
            SpawnReticle();
        }
        // The ray is cast against the horizontal plane at y = 0; a ray parallel to it misses and
        // leaves the reticle where it was.
        Plane playerPlane = new Plane(Vector3.up, new Vector3(0, 0, 0));
        float hitdist = 0.0f;
		Ray ray;
		Vector3 mouse = Vector3.zero;
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (playerPlane.Raycast(ray, out hitdist))
        {
            mouse = ray.GetPoint(hitdist);
            mouse.y = mouse.y + 0.05f;
            // The position updates only at a time scale of exactly 1, so during pause or slow
            // motion the reticle stays put.
            if (reticle && Time.timeScale == 1f) {
				reticle.transform.position = mouse;
            } 
        }
    }
}
