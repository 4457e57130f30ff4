/*
 * Drives an actor's behaviour tree through Panda [Task] methods: conditions such as HasEnemy and
 * IsVisible_Enemy, and actions that pick an enemy, set a flat aim point, turn toward it and fire.
 * Enemies come from two sources: the attacker reported through the health's HurtAction to OnHurt,
 * and the ActorHealth list kept by AIVisionHelper. ActorController.ActorDictionary maps their
 * transforms back to controllers. Timestamps such as lastSeenTime, lastShotTime and
 * lastEnemyAcquisitionTime are shared across tasks and tested with Get.IntervalElapsedSince to
 * give grace periods. The PandaBehaviour is kept disabled until one of the actor's renderers has
 * been visible, so the tree starts only once the actor has appeared on screen.
 */
using Panda;
using UnityEngine;

public sealed class ActorAIHelper : MonoBehaviour
{

    // --- Variables
    public ActorController myEnemy = null;
    [HideInInspector]
    public ActorController self = null;

    // Vision
    AIVisionHelper vision = null;

    // Vision Memory
    Vector3 myEnemyLastSeenPosition = Vector3.zero;
    float lastEnemyAcquisitionTime = float.NegativeInfinity; //hack for 0.5 second delay
    /// <summary>
    /// Starting at negative infinity makes EnemyDisappearedFor true and IsVisible_Enemy false
    /// before any enemy has been seen.
    /// </summary>
    float lastSeenTime = float.NegativeInfinity; // hack so bad guys don't lose you right away

    // Shot by
    ActorController shotBy = null;
    /// <summary>
    /// Acquire_Enemy prefers shotBy only while less than 1 second has passed since this time.
    /// </summary>
    float lastShotTime = 0.0f;


    /// <summary>
    /// Aim point whose y is forced to this actor's height by SetTarget; AimAt_Target turns toward
    /// it.
    /// </summary>
    public Vector3 target;



    public PandaBehaviour pandaBehaviour;
    /// <summary>
    /// Once true, Update stops polling the renderers; OnEnable resets it so a reused actor waits to
    /// be seen again.
    /// </summary>
    bool hasBeenSeen = false;

    SkinnedMeshRenderer skinnedMesh;
    Renderer renderer;

    float lastCheckedSeen = 0.0f;

    float lastChangedSpeed = 0.0f;

    // --- Methods

    void Start()
    {
        // Fallback visibility source for when no enabled, active SkinnedMeshRenderer is found
        // below.
        renderer = GetComponentInChildren<Renderer>();

        if (pandaBehaviour == null)
        {
            pandaBehaviour = GetComponent<PandaBehaviour>();
        }

        // The tree stays off until Update finds a renderer visible.
        pandaBehaviour.enabled = false;

        // Get my Parts
        this.self = this.GetComponent<ActorController>();

        var v = GetComponentInChildren<AIVisionHelper>();
        this.vision = v;

        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        // Only the first enabled and active skinned renderer is kept for the visibility check.
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            if (skinnedMeshRenderers[i].enabled && skinnedMeshRenderers[i].gameObject.activeInHierarchy)
            {
                skinnedMesh = skinnedMeshRenderers[i];
                break;
            }

        }

        if (this.self != null && this.self.actorHealth != null)
        {
            // OnEnable runs before Start, while self is still null, so on the first life this is
            // the only OnHurt subscription.
            this.self.actorHealth.HurtAction.AddListener(OnHurt);
        }
    }

    void OnEnable()
    {
        if (pandaBehaviour == null)
        {
            pandaBehaviour = GetComponent<PandaBehaviour>();
        }
        if (pandaBehaviour)
        {
            pandaBehaviour.enabled = false;
        }
        hasBeenSeen = false;
        // Recycling cleared the health's listeners, so a pooled actor listens for its hits again
        // (Start added OnHurt for its first life).
        if (this.self != null && this.self.actorHealth != null) this.self.actorHealth.HurtAction.AddListener(OnHurt);
    }

    void Update()
    {
        if (Get.IntervalElapsedSince(lastChangedSpeed, 2.0f))
        {
            lastChangedSpeed = Time.time;
            // Every 2 seconds the "AImod" speed modifier gets a new random factor between 0.5 and
            // 1.0.
            self.actorMovement.vel.SetModifier("AImod", Random.Range(0.5f, 1.0f));
        }

        if (!hasBeenSeen && Get.IntervalElapsedSince(lastCheckedSeen, 0.3f))
        {
            lastCheckedSeen = Time.time;
            // && binds tighter than ||, so either renderer being visible to any camera counts.
            if (skinnedMesh != null && skinnedMesh.isVisible || renderer != null && renderer.isVisible)
            {
                hasBeenSeen = true;
                pandaBehaviour.enabled = true;
            }
        }
    }

    void OnHurt(ActorHealth SelfHealth, Transform Attacker, int attackerID)
    {
        ActorController attackerAC = null;
        // An attacker with no registered controller, for example one that is disabled, leaves
        // targeting unchanged.
        ActorController.ActorDictionary.TryGetValue(Attacker, out attackerAC);

        if (Attacker != null && attackerAC != null)
        {
            shotBy = attackerAC;
            lastShotTime = Time.time;

            // Prioritize Enemy with closest Distance
            if (myEnemy == null)
            {
                myEnemy = shotBy;
            }
            else
            {
                // Switches only to a nearer attacker. With the current enemy 10 units away, a
                // shooter 4 units away becomes myEnemy, but one 12 units away does not.
                if (Get.DistanceTo(shotBy.transform, this.transform) <
                Get.DistanceTo(myEnemy.transform, this.transform))
                {
                    myEnemy = shotBy;
                }
            }
        }
    }

    // --- PANDA Actions

    [Task]
    bool HasEnemy()
    {
        // An enemy whose GameObject has been deactivated is dropped, so a disabled actor is no
        // longer chased.
        if (myEnemy != null && !myEnemy.gameObject.activeInHierarchy)
        {
            myEnemy = null;
        }

        return myEnemy != null;
    }

    [Task]
    void Acquire_Enemy()
    {
        // Error Checks
        if (vision == null)
        {
            return;
        }

        //hack to prevent 'cowboy stance'
        if (Get.IntervalElapsedSince(lastEnemyAcquisitionTime, 0.5f))
        {
            // Cleared so that each interval's choice starts fresh instead of sticking to the
            // previous enemy.
            myEnemy = null;
            // First Priority to a source of shooting
            if (myEnemy == null && shotBy != null && shotBy.Team != self.Team && !Get.IntervalElapsedSince(lastShotTime, 1.0f))
            {
                // careful, can stay locked on them....
                myEnemy = shotBy;
            }

            // Second Priority on Visual
            if (myEnemy == null)
            {
                if (vision.visibles != null)
                {
                    // The first visible actor on another team wins, in list order rather than by
                    // distance.
                    foreach (ActorHealth ah in vision.visibles)
                    {
                        if (ah != null)
                        {
                            ActorController av = null;
                            ActorController.ActorDictionary.TryGetValue(ah.transform, out av);
                            if (av != null)
                            {
                                if (av.Team != this.self.Team)
                                {
                                    myEnemy = av;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            //hack to prevent cowboy stance
            lastEnemyAcquisitionTime = Time.time;

        }
        // Succeeds only while an enemy is held, otherwise fails.
        Task.current.Complete(myEnemy != null);
    }

    [Task]
    bool Clear_Enemy()
    {
        // Clearing shotBy as well stops Acquire_Enemy from picking the last shooter again within
        // its 1-second window.
        myEnemy = shotBy = null;
        return true;
    }


    [Task]
    bool IsInRange_Enemy(float range)
    {
        return myEnemy != null && Get.IsInRange(this.transform, myEnemy.transform, range);
    }

    [Task]
    bool EnemyDisappearedFor(float timeRange)
    {
        // Counts from the last refresh of lastSeenTime by IsVisible_Enemy or WaitUnless.
        return Get.IntervalElapsedSince(lastSeenTime, timeRange);
    }

    [Task]
    bool IsVisible_Enemy()
    {

        if (myEnemy != null)
        {
            // Walks backward so that removing a null entry does not skip the item after it.
            for (int i = vision.visibles.Count - 1; i >= 0; i--)
            {
                ActorHealth ah = vision.visibles[i];
                if (ah == null) { vision.visibles.RemoveAt(i); continue; }
                if (ah.gameObject == myEnemy.gameObject)
                {
                    lastSeenTime = Time.time;
                    myEnemyLastSeenPosition = myEnemy.transform.position;
                    break;
                }
            }
        }

        //hack for 1 second lost allowance
        return !Get.IntervalElapsedSince(lastSeenTime, 1f);
    }


    [Task]
    public void WaitUnless(float duration)
    {
        var task = Task.current;
        // Keeps one WaitFloatInfo in the task across ticks, creating it on the first tick.
        var info = task.item == null ? (PandaBehaviour.WaitFloatInfo)(task.item = new PandaBehaviour.WaitFloatInfo()) : (PandaBehaviour.WaitFloatInfo)task.item;

        if (task.isStarting)
        {
            info.elapsedTime = -Time.deltaTime;
            // When a task is re-entered, it is possible that part of the frame
            // time has already passed. Subtract this off to maintain accurate timings.
            // Note that this time is negative so that it can be added below.
        }

        info.elapsedTime += Time.deltaTime;
        if (Task.isInspected)
            task.debugInfo = string.Format("t-{0:0.000}", Mathf.Clamp(duration - info.elapsedTime, 0.0f, float.PositiveInfinity));

        if (self != null && self.actorHealth != null)
        {
            // A hit within the last 0.05 seconds ends the wait early.
            if (!Get.IntervalElapsedSince(self.actorHealth.lastTimeHit, 0.05f))
            {
                if (myEnemy == null)
                {
                    var enne = self.actorHealth.lastAttacker;
                    // With no current enemy, the last attacker is added to vision.visibles and
                    // lastSeenTime is refreshed, so the next Acquire_Enemy and IsVisible_Enemy can
                    // find it even if the vision helper never saw it.
                    ActorController enneAC = !ActorController.ActorDictionary.ContainsKey(enne) ? null : ActorController.ActorDictionary[enne];
                    if (enneAC != null)
                    {
                        lastSeenTime = Time.time;
                        if (enneAC.actorHealth != null && !vision.visibles.Contains(enneAC.actorHealth))
                        {
                            vision.visibles.Add(enneAC.actorHealth);
                        }
                    }
                }
                task.debugInfo = "t-0.000";
                task.Succeed();
            }
        }

        // With duration 2 at 60 frames per second, elapsedTime is 0 on the first tick and reaches
        // 2 after about 120 more ticks.
        if (info.elapsedTime >= duration)
        {
            task.debugInfo = "t-0.000";
            task.Succeed();
        }
    }


    [Task]
    bool TimeSinceLastAttack()
    {
        // Passes when the controller or its attack component is missing, so such actors are not
        // held back here.
        return !this.self ||
                this.self.actorAttack == null ||
                Get.IntervalElapsedSince(
                                this.self.actorAttack.lastAttack,
                                this.self.actorAttack.cooldown);
    }


    [Task]
    bool SetDestination_Enemy()
    {
        bool v = false;
        if (myEnemy != null && self.rertNavigation != null)
        {
            // Uses the enemy's position at this tick only; the tree must call this again to follow
            // a moving enemy.
            self.rertNavigation.SetDestination(myEnemy.transform.position);
            v = true;
        }
        return v;
    }

    // target should be where the AI should move towards or look at 
    [Task]
    public bool SetTarget(Vector3 target)
    {
        this.target = target;
        this.target.y = transform.position.y; // Lock Vertical Rotation
        return true;
    }

    [Task]
    bool SetTarget_Enemy()
    {
        if (myEnemy != null)
        {
            SetTarget(myEnemy.transform.position);
            return true;
        }
        return false;
    }

    [Task]
    bool SetTarget_EnemyLastSeenPosition()
    {
        // Requires a current enemy even though it uses the stored position, which stays zero until
        // IsVisible_Enemy has found the enemy.
        if (myEnemy != null)
        {
            SetTarget(myEnemyLastSeenPosition);
            return true;
        }
        return false;
    }

    [Task]
    bool SetTarget_Angle(float angle)
    {
        // Builds a point one unit ahead, turned by angle degrees about the up axis; 90 puts it to
        // the right and -90 to the left.
        Vector3 t = transform.position + Quaternion.AngleAxis(angle, Vector3.up) * transform.forward;
        SetTarget(t);
        return true;
    }


    [Task]
    public void AimAt_Target()
    {
        Vector3 targetDir = (target - transform.position);
        Vector3 direction = targetDir.normalized;

        // A dead actor does not turn, and the task is left running.
        if (self != null && self.actorHealth != null && self.actorHealth.CurrentHealth <= 0)
        {
            return;
        }

        if (targetDir.magnitude > 0.2f)
        {
            // The sign of the cross product's y chooses a turn to the right (+up) or to the left
            // (-up) toward the target.
            Vector3 forwardCross = Vector3.up * Mathf.Sign(Vector3.Cross(transform.forward, direction).y);

            // Keep Rotating Toward it
            Quaternion rot1 = Quaternion.AngleAxis(350.0f * Time.deltaTime, forwardCross);
            // Turns at 350 degrees per second, about 5.8 degrees per frame at 60 frames per
            // second.
            transform.rotation = rot1 * transform.rotation;

            // Detect Overshoot
            Vector3 forwardCross2 = Vector3.up * Mathf.Sign(Vector3.Cross(transform.forward, direction).y);

            float mag = Vector3.Dot(forwardCross, forwardCross2);
            // If the turn side flipped, the dot of the two ±up vectors is -1, meaning the step
            // passed the target; the snap then aligns forward exactly and the task succeeds.
            if (mag < 0.01f)
            {
                Quaternion rot2 = Quaternion.FromToRotation(transform.forward, direction);
                transform.rotation = rot2 * transform.rotation;

                Task.current.Succeed();
            }

            // Keep it upright
            Quaternion rot3 = Quaternion.FromToRotation(transform.up, Vector3.up);
            // Removes any tilt left by the rotations above.
            transform.rotation = rot3 * transform.rotation;
        }
        else
        {
            // Within 0.2 units the target counts as reached, which avoids turning toward an
            // unstable direction.
            Task.current.Succeed();
        }
        if (Task.isInspected)
        {
            Task.current.debugInfo = string.Format("angle={0}", Vector3.Angle(direction, transform.forward));
        }
    }

    [Task]
    public bool CanFire()
    {
        if (this.self == null || this.self.actorAttack == null)
        {
            return false;
        }

        // Same cooldown test as TimeSinceLastAttack, but false when components are missing.
        if (Get.IntervalElapsedSince(this.self.actorAttack.lastAttack, this.self.actorAttack.cooldown))
        {
            return true;
        }
        return false;
    }

    [Task]
    public bool Fire()
    {

        if (this.self == null || this.self.actorAttack == null)
        {
            return false;
        }
        if (CanFire())
        {
            // Aims from the actor toward a point 0.5 above it and one unit in front.
            var dir = Get.DirectionTo(transform, Get.Above(transform.position, 0.5f) + transform.forward);
            this.self.actorAttack.Attack(dir);
        }

        // Returns true even when the cooldown blocked the shot, so waiting does not fail the
        // tree's sequence.
        return true;

    }

}
