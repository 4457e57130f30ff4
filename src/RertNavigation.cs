/*
 * Steers an actor toward destination by growing a random tree of floor sample points, in the style
 * of a rapidly-exploring random tree, and walking the resulting waypoint list. callNewTree
 * rebuilds the tree from the current position, follows parent links back from the end vertex into
 * desiredVertex, and densifies that list with AttemptOptimizePath. Update decides when to rebuild:
 * on clear line of sight, when the target has moved, when the actor is stuck, or on a periodic
 * random redo. handleMovement then pops waypoints off the end of desiredVertex and turns each into
 * smoothed h/v input for the ActorController's movement. The [Task] methods expose destination
 * picking, start/stop, facing and arrival checks to a Panda behaviour tree, sharing destination,
 * desiredVertex and the timer fields with those paths.
 */
using System;
using System.Collections.Generic;
using EasyEditor;
using Panda;
using UnityEngine;

public class RertNavigation : MonoBehaviour
{
    /// <summary>
    /// Time.time stamps for the throttled checks in Update and handleMovement; each is passed to
    /// Get.IntervalElapsedSince and reset by the code that uses it.
    /// </summary>
    private float lastTimeRedoTree;
    private float lastTimeChangedRoute;
    private float lastTimeCheckedStuck;

    /// <summary>
    /// Position sampled at the previous stuck check; moving less than 0.4 between two checks counts
    /// as stuck.
    /// </summary>
    private Vector3 lastCheckedStuckPosition;

    public Vector3 destination;
    /// <summary>
    /// Compared in Update against the squared distance, so 0.5 stops the actor within about 0.71
    /// units (the square root of 0.5).
    /// </summary>
    public float desiredDistanceToDestination = 0.5f;
    /// <summary>
    /// h and v are the smoothed values passed to TryMovement; each frame they ease toward desiredH
    /// and desiredV, which handleMovement sets from the direction to the next waypoint.
    /// </summary>
    [HideInInspector] public float h;
    [HideInInspector] public float v;
    [HideInInspector] public float desiredH;
    [HideInInspector] public float desiredV;

    public LayerMask wallsLayer;

    public LayerMask floorLayer;

    /// <summary>
    /// Nodes of the search tree: index 0 is the actor's position when callNewTree ran, and the
    /// destination, once reached, is the last entry.
    /// </summary>
    [HideInInspector] public List<Vector3> vertex = new List<Vector3>();
    [HideInInspector] public List<Vector3> possiblePlaces = new List<Vector3>();
    [HideInInspector] public List<Vector2> desiredEdges = new List<Vector2>();
    /// <summary>
    /// Current path stored goal-first: index 0 is the path end and the last entry is the waypoint
    /// being steered to, removed when reached.
    /// </summary>
    [HideInInspector] public List<Vector3> desiredVertex = new List<Vector3>();
    [HideInInspector] public List<Vector3> extraVertex = new List<Vector3>();
    [HideInInspector] public List<Vector3> optimizedVertex = new List<Vector3>();
    [HideInInspector] public List<Vector3> newVertex = new List<Vector3>();
    [HideInInspector] public List<Vector2> newEdges = new List<Vector2>();

    [HideInInspector] public Dictionary<int, int> newEdge = new Dictionary<int, int>();
    public Dictionary<int, int> extraVtoDEdge = new Dictionary<int, int>();
    /// <summary>
    /// Tree links keyed by child vertex index, with the parent index as value; AddEdge overwrites,
    /// so each child keeps one parent.
    /// </summary>
    [HideInInspector] public Dictionary<int, int> edge = new Dictionary<int, int>();

    [HideInInspector] public List<Vector2> optimizedEdges = new List<Vector2>();

    private Vector3 desiredLocation;

    /// <summary>
    /// handleMovement steers only while this is true and desiredVertex is non-empty.
    /// </summary>
    protected bool treeDone = false;

    public float analogStickSpeed = 5;

    /// <summary>
    /// Squared distance to destination, refreshed in Update and read by WaitArrival.
    /// </summary>
    public float myDistanceToDestination = 0f;
    /// <summary>
    /// Squared horizontal distance to the current waypoint, since its height is flattened first.
    /// </summary>
    public float myDistanceToNextVer = 0f;

    protected float lastTimeCheckedNoUpdates;
    private float lastTimeCheckedDirectPath;
    private float lastTimeResettedOnMovement;
    private float lastTimeReprioritizedVertexes;

    private ActorController actorController;

    public bool Debugging = false;

    public Gradient debugGradient = new Gradient();

    public Transform testTarget;

    public bool DoMove = true;

    private float lastTimeCreatedTree;

    /// <summary>
    /// Caches the ActorController that Update and handleMovement dereference, and starts the
    /// throttle timers at the current time, so the first stuck and direct-path checks wait a full
    /// interval.
    /// </summary>
    public virtual void Start ()
    {
        actorController = GetComponent<ActorController>();
        lastTimeRedoTree = Time.time;
        lastTimeChangedRoute = Time.time;
        lastTimeCheckedStuck = Time.time;
        lastTimeCheckedDirectPath = Time.time;
        lastCheckedStuckPosition = transform.position;
    }

    /// <summary>
    /// Editor-only debug drawing: a cyan cube at the waypoint being steered to, red spheres on the
    /// remaining path and small green spheres on the densified path from the last rebuild.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        if (!Debugging)
        {
            return;
        }

        if (!Application.isEditor)
        {
            return;
        }

        Gizmos.color = Color.yellow;

        Gizmos.color = Color.cyan;

        Gizmos.DrawCube(desiredLocation, Vector3.one * 1.25f);

        Gizmos.color = Color.red;
        for (int i = 0; i < desiredVertex.Count; ++i)
        {
            Gizmos.DrawSphere(desiredVertex[i], 0.3f);
        }

        Gizmos.color = Color.green;
        for (int i = 0; i < optimizedVertex.Count; ++i)
        {
            Gizmos.DrawSphere(optimizedVertex[i], 0.1f);
        }

        Gizmos.color = Color.red;

        Gizmos.color = Color.green;
    }

    /// <summary>
    /// Inspector button that rebuilds the path on demand.
    /// </summary>
    [Inspector]
    public void CallNewTree()
    {
        callNewTree();
    }

    /// <summary>
    /// Projects the mouse ray onto the horizontal plane through the origin and moves testTarget
    /// 0.05 above the hit, but only at normal time scale.
    /// </summary>
    private void ReticleMove()
    {
        Plane plane = new Plane(Vector3.up, Vector3.zero);

        float distance = 0;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        Vector3 hitLocation = Vector3.zero;

        if (plane.Raycast(ray, out distance))
        {
            hitLocation = ray.GetPoint(distance);
            hitLocation.y += 0.05f;

            if (testTarget != null && Time.timeScale == 1.0f)
            {
                testTarget.transform.position = hitLocation;
            }
        }
    }

    public virtual void Update()
    {
        myDistanceToDestination = (destination - transform.position).sqrMagnitude;

        // Stopped or close enough: input is zeroed and the animator speed eases toward zero, and
        // every rebuild check is skipped this frame.
        if (!DoMove || desiredDistanceToDestination > myDistanceToDestination)
        {
            h = 0f;
            v = 0f;
            if (actorController.animatorHelper != null)
            {
                actorController.animatorHelper.speed = Mathf.Lerp(actorController.animatorHelper.speed, 0f, Time.deltaTime * 2f);
            }
            return;
        }

        // Frame-rate scaled easing; with analogStickSpeed 5 at 60 fps each frame closes about 8%
        // of the gap to the target value.
        h = Mathf.Lerp(h, desiredH, Time.deltaTime * analogStickSpeed);
        v = Mathf.Lerp(v, desiredV, Time.deltaTime * analogStickSpeed);

        // Stuck check every 1.4 s while the actor reports speed above 0.1. If it moved less than
        // 0.4 since the last check, the path is dropped while treeDone stays true, so
        // handleMovement zeroes input until callNewTree runs again.
        if (Get.IntervalElapsedSince(lastTimeCheckedStuck, 1.4f) && actorController != null
            && actorController.actorMovement != null && actorController.actorMovement.vel > 0.1f)
        {
        	if (Get.IsInRange(lastCheckedStuckPosition, transform.position, 0.4f))
        	{
        		desiredVertex.Clear();
        		treeDone = true;
        	}

        	lastCheckedStuckPosition = transform.position;
        	lastTimeCheckedStuck = Time.time;
		}

        // Every 0.33 s the path is rebuilt when the destination is within 20 and visible, which
        // makes callNewTree take its one-edge direct path. It is also rebuilt when the path end,
        // desiredVertex[0], is more than 5 from the current destination.
        if (Get.IntervalElapsedSince(lastTimeCheckedDirectPath, 0.33f))
        {
            if (Get.IsInRange(destination, transform.position, 20.0f) 
                && Get.ClearViewTo(Get.Above(transform, 0.4f), Get.Above(destination, 0.5f), wallsLayer))
            {
                if (Debugging)
                {
                    Debug.Log("Have Clear View, let's go");
                }
                callNewTree();
            }

            if (desiredVertex.Count > 0 && !Get.IsInRange(destination, desiredVertex[0], 5.0f))
            {
                callNewTree();
                
                if (Debugging)
                {
                    Debug.Log("Target moved too much");
                }
            }

            lastTimeCheckedDirectPath = Time.time;
        }

    	// Periodic redo: once 10 s have passed, each frame has a 55% chance to rebuild while the
    	// path end is over 7 away; the timer resets only when a redo actually happens.
    	if (Get.IntervalElapsedSince(lastTimeRedoTree, 10.0f) 
            && UnityEngine.Random.value < 0.55f
            && desiredVertex.Count > 0 
            && Get.DistanceTo(desiredVertex[0], transform.position) > 7.0f)
    	{
    		callNewTree();
    		if (Debugging)
    		{
                Debug.Log("It's time to redo");
    		}
            lastTimeRedoTree = Time.time;
    	}

        handleMovement();
    }
    
    /// <summary>
    /// Debug driver: Space rebuilds the path, and the destination follows testTarget, which
    /// ReticleMove places under the mouse.
    /// </summary>
    private void TestStuff()
    {
        if (testTarget != null)
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                CallNewTree();
            }
            ReticleMove();
            destination = testTarget.position;
        }
    }

    /// <summary>
    /// Steers toward the last entry of desiredVertex and, every frame, hands h and v to the actor's
    /// movement, or calls Dash instead when a dash speed is set.
    /// </summary>
    public virtual void handleMovement()
    {
        if (desiredVertex.Count > 0 && treeDone)
        {
            // Arrival radius is 1 for intermediate waypoints and 0.45 for the final one; it is
            // compared squared below.
            float range = 1.0f;

            if (desiredVertex.Count == 1)
            {
                range = 0.45f;
            }

            desiredLocation = desiredVertex[desiredVertex.Count - 1];

            // Height is flattened so that only horizontal distance counts toward arrival.
            desiredLocation.y = transform.position.y;

            myDistanceToNextVer = (desiredLocation - transform.position).sqrMagnitude;

            if (myDistanceToNextVer > range * range)
            {
                // With a clear line the direction is used as is, plus a jitter of up to 0.04 on
                // each axis.
                if (Get.ClearViewTo(Get.Above(transform.position, 0.5f), desiredLocation, wallsLayer))
                {
                    Vector3 toDirection = desiredLocation - transform.position;
                    toDirection.Normalize();


                    desiredH = toDirection.x;
                    desiredH += UnityEngine.Random.Range(-0.04f, 0.04f);

                    desiredV = toDirection.z;
                    desiredV += UnityEngine.Random.Range(-0.04f, 0.04f);
                }
                else
                {
                    // A blocked view steers the same way but also triggers a rebuild at most every
                    // 1.5 s; desiredLocation was read before the rebuild, so this frame still
                    // heads for the old waypoint.
                    if (Get.IntervalElapsedSince(lastTimeResettedOnMovement, 1.5f))
                    {
                        lastTimeResettedOnMovement = Time.time;
                        callNewTree();
                    }

                    Vector3 toDirection = desiredLocation - transform.position;
                    toDirection.Normalize();


                    desiredH = toDirection.x;
                    desiredH += UnityEngine.Random.Range(-0.04f, 0.04f);

                    desiredV = toDirection.z;
                    desiredV += UnityEngine.Random.Range(-0.04f, 0.04f);
                }
            }
            else
            {
                // Waypoint reached: it is popped so the next call steers to the new last entry.
                desiredVertex.RemoveAt(desiredVertex.Count - 1);

                // Shortcut: with more than 4 waypoints left, at most every 0.4 s, the loop finds
                // the lowest index from 1 up to Count-2 that is in clear view. Every waypoint after
                // it to the end is then dropped, so that visible waypoint becomes the next target.
                if (desiredVertex.Count > 4 && Get.IntervalElapsedSince(lastTimeReprioritizedVertexes, 0.4f))
                {
                    lastTimeReprioritizedVertexes = Time.time;
                    int minClearest = -1;

                    for (int i = desiredVertex.Count - 2; i >= 1; --i)
                    {
                        if (Get.ClearViewTo(transform.position, desiredVertex[i], wallsLayer))
                        {
                            minClearest = i;
                        }
                    }

                    if (minClearest != -1)
                    {
                        for (int i = desiredVertex.Count - 1; i > minClearest; --i)
                        {
                            desiredVertex.RemoveAt(i);
                        }
                    }
                }
            }
        }
        else
        {
            // No path: both the targets and the current input snap to zero.
            desiredH = 0f;
            desiredV = 0f;

            h = 0f;
            v = 0f;
        }

        if (actorController != null && actorController.actorMovement != null)
        {

            // Runs even with zero input; a non-zero dash speed replaces steering with Dash.
            if (actorController.actorMovement.dashSet.dashSpeed == 0f)
            {
                actorController.actorMovement.TryMovement(h, v, true, 1.0f);
            }
            else
            {
                actorController.actorMovement.Dash();
            }
        }
    }
    
    /// <summary>
    /// Corner of the x/z bounding box of the actor and targetPos, with y fixed at 4;
    /// MaxPosFromTarget gives the opposite corner.
    /// </summary>
    public Vector3 MinPosFromTarget(Vector3 targetPos)
    {
        Vector3 v = Vector3.zero;
        v.x = transform.position.x < targetPos.x ? transform.position.x : targetPos.x;
        v.z = transform.position.z < targetPos.z ? transform.position.z : targetPos.z;
        v.y = 4f;

        return v;
    }

    public Vector3 MaxPosFromTarget(Vector3 targetPos)
    {
        Vector3 v = Vector3.zero;
        v.x = transform.position.x > targetPos.x ? transform.position.x : targetPos.x;
        v.z = transform.position.z > targetPos.z ? transform.position.z : targetPos.z;
        v.y = 4f;

        return v;
    }

    /// <summary>
    /// Rebuilds the path with a random tree rooted at the current position. A sample joins the tree
    /// when it sees its nearest existing vertex. The search stops when a sample sees the
    /// destination, or after 100 samples.
    /// </summary>
    public virtual void callNewTree()
    {
        lastTimeCreatedTree = Time.time;

        treeDone = false;
        vertex.Clear();
        edge.Clear();

        desiredVertex.Clear();
        desiredEdges.Clear();

        vertex.Add(transform.position);

        bool done = false;

        // Direct case: a destination within 20 and in view gives a two-vertex tree, and sampling
        // is skipped.
        if (Get.IsInRange(destination, transform.position, 20.0f)
            && Get.ClearViewTo(transform.position, destination, wallsLayer))
        {
            vertex.Add(destination);
            AddEdge(ref edge, vertex.Count - 2, vertex.Count - 1);
            done = true;
        }

        bool hitMaxLimit = false;

        Vector3 minPos = MinPosFromTarget(destination);
        Vector3 maxPos = MaxPosFromTarget(destination);

        // The sampling box is the actor/destination bounding box grown by 7 on every side; e.g. an
        // actor at (0,0) and a destination at (10,-5) in x/z give x in -7..17 and z in -12..7.
        minPos.x -= 7.0f;
        minPos.z -= 7.0f;

        maxPos.x += 7.0f;
        maxPos.z += 7.0f;

        int amount = 1;

        while (!done)
        {
            // Samples sit at height 1, and the downward ray from 20 above must hit something in
            // floorLayer, otherwise the sample is discarded.
            Vector3 pickedPosition = new Vector3(UnityEngine.Random.Range(minPos.x, maxPos.x), 1f, UnityEngine.Random.Range(minPos.z, maxPos.z));
            Vector3 testDestination = destination;

            RaycastHit hit;

            if (Physics.Raycast(pickedPosition + Vector3.up * 20.0f, Vector3.up * -1.0f, out hit) 
                && Get.IsInLayerMask(hit.transform.gameObject, floorLayer))
            {

                int closest = closestVertexPosition(pickedPosition);

                // The sample is kept only with a clear line to its nearest vertex, and it becomes
                // that vertex's child.
                if (closest != -1 && Get.ClearViewTo(pickedPosition, vertex[closest], wallsLayer))
                {
                    vertex.Add(pickedPosition);
                    AddEdge(ref edge, closest, vertex.Count - 1);

                    // Goal test: a sample within 15 of the destination with a clear view adds the
                    // destination as the final vertex.
                    if (Get.IsInRange(testDestination, pickedPosition, 15.0f) 
                        && Get.ClearViewTo(pickedPosition, testDestination, wallsLayer))
                    {
                        vertex.Add(testDestination);
                        AddEdge(ref edge, vertex.Count - 2, vertex.Count - 1);

                        done = true;
                    }
                }
            }

            // amount starts at 1 and is checked before incrementing, so at most 100 samples are
            // drawn.
            if (amount == 100)
            {
                done = true;
                hitMaxLimit = true;
            }

            ++amount;
        }


        // The path ends at the last vertex, or on give-up at the one nearest the destination, and
        // the walk back starts there. findEdgeOwnerId returns 0 for a missing key, so the walk
        // always ends at the root.
        int edgeId = hitMaxLimit ? closestVertexPosition(destination) : vertex.Count - 1;
        desiredVertex.Add(vertex[edgeId]);

        bool doneEdge = false;

        while (!doneEdge)
        {
            // Follows child-to-parent links, appending each parent, so desiredVertex runs from the
            // path end back to vertex[0]; desiredEdges records each (child, parent) pair.
            int prevEdgePosition = edgeId;

            edgeId = findEdgeOwnerId(ref edge, edgeId);

            if (edgeId >= 0 && edgeId < vertex.Count)
            {
                desiredVertex.Add(vertex[edgeId]);
                desiredEdges.Add(new Vector2(prevEdgePosition, edgeId));

                if (edgeId == 0)
                {
                    doneEdge = true;
                }
            }
            else
            {
                doneEdge = true;
            }
        }

        AttemptOptimizePath();

        treeDone = true;
    }

    /// <summary>
    /// Inserts four points from Get.Lerp at fractions 0.2, 0.4, 0.6 and 0.8 between each
    /// consecutive pair, keeping goal-first order, so n waypoints become 5(n-1)+1; e.g. 3 become
    /// 11. The result is copied back into desiredVertex and kept in optimizedVertex for the gizmos.
    /// It needs at least one waypoint, since the last entry is read unconditionally.
    /// </summary>
    public void AttemptOptimizePath()
    {
        optimizedVertex.Clear();

        for (int i = 0; i < desiredVertex.Count - 1; ++i)
        {
            optimizedVertex.Add(desiredVertex[i]);
            optimizedVertex.Add(Get.Lerp(desiredVertex[i], desiredVertex[i + 1], 0.2f));
            optimizedVertex.Add(Get.Lerp(desiredVertex[i], desiredVertex[i + 1], 0.4f));
            optimizedVertex.Add(Get.Lerp(desiredVertex[i], desiredVertex[i + 1], 0.6f));
            optimizedVertex.Add(Get.Lerp(desiredVertex[i], desiredVertex[i + 1], 0.8f));
        }

        optimizedVertex.Add(desiredVertex[desiredVertex.Count - 1]);

        desiredVertex.Clear();

        for (int i = 0; i < optimizedVertex.Count; ++i)
        {
            desiredVertex.Add(optimizedVertex[i]);
        }
    }

    /// <summary>
    /// Edges are Vector2 pairs, with x as the from index and y as the to index, read back by
    /// truncating casts; the From and To getters index into vertex.
    /// </summary>
    public Vector2 CreateEdge(int id1, int id2)
    {
        return new Vector2(id1, id2);
    }

    public int EdgeGetFromId(Vector2 edge)
    {
        return (int) edge.x;
    }

    public Vector3 EdgeGetFrom(Vector2 edge)
    {
        return vertex[(int) edge.x];
    }

    public int EdgeGetToId(Vector2 edge)
    {
        return (int) edge.y;
    }

    public Vector3 EdgeGetTo(Vector2 edge)
    {
        return vertex[(int) edge.y];
    }

    /// <summary>
    /// Returns the parent of myID, or 0 (the root) when there is none, which is what ends the walk
    /// in callNewTree.
    /// </summary>
    public virtual int findEdgeOwnerId(ref Dictionary<int, int> dict, int myID)
    {
        if (dict.ContainsKey(myID))
        {
            return dict[myID];
        }
        return 0;
    }
    
    /// <summary>
    /// Linear scan by squared distance in which the lower index wins ties; vertex[0] is read first,
    /// so vertex must be non-empty.
    /// </summary>
    public virtual int closestVertexPosition(Vector3 testPosition)
    {
        float closestDist = Mathf.Infinity;
        Vector3 closestVec = vertex[0];

        int closestId = -1;

        for (int i = 0; i < vertex.Count; ++i)
        {
            float testDist = (testPosition - vertex[i]).sqrMagnitude;

            if (testDist < closestDist)
            {
                closestDist = testDist;

                closestId = i;
            }
        }

        return closestId;
    }

    /// <summary>
    /// Stores dest as a child of orig, replacing any earlier parent of dest.
    /// </summary>
    public virtual void AddEdge(ref Dictionary<int, int> dict, int orig, int dest)
    {
        if (!dict.ContainsKey(dest))
        {
            dict.Add(dest, orig);
        }
        else
        {
            dict[dest] = orig;
        }
    }

    /// <summary>
    /// Behaviour-tree tasks that switch movement in Update on or off and succeed immediately.
    /// </summary>
    [Task]
    public bool StartNavigating()
    {
        DoMove = true;
        return true;
    }

    [Task]
    public bool StopNavigating()
    {
        DoMove = false;
        return true;
    }

    /// <summary>
    /// Succeeds once amountTime has passed since the last callNewTree.
    /// </summary>
    [Task]
    public bool TimeElapsedSinceLastNewTree(float amountTime)
    {
        return Get.IntervalElapsedSince(lastTimeCreatedTree, amountTime);
    }

    /// <summary>
    /// Sets destination to a random point within 3 units around the actor on the horizontal plane;
    /// the path is not rebuilt here.
    /// </summary>
    [Task]
    public void PickRandomDirectionAsDestination()
    {
        Vector2 random = UnityEngine.Random.insideUnitCircle;
        destination = transform.position + new Vector3(random.x * 3, 0.0f, random.y * 3);
    }

    /// <summary>
    /// Draws up to 16 samples in a 14 by 14 square around the actor and keeps the first floor hit
    /// in clear view of the actor. If none qualifies, the last floor hit is used, or the actor's
    /// own position when nothing hit floor. Always succeeds after setting the destination and
    /// enabling movement.
    /// </summary>
    [Task]
    public bool PickRandomLocationCloseby()
    {
        bool done = false;

        Vector3 result = transform.position;

        int amount = 0;

        while (!done)
        {
            Vector3 pickedPosition = new Vector3(UnityEngine.Random.Range(transform.position.x - 7.0f, transform.position.x + 7.0f), 1f, UnityEngine.Random.Range(transform.position.z - 7.0f, transform.position.z + 7.0f));
            Vector3 testDestination = destination;

            RaycastHit hit;

            if (Physics.Raycast(pickedPosition + Vector3.up * 20.0f, Vector3.up * -1.0f, out hit) 
                && Get.IsInLayerMask(hit.transform.gameObject, floorLayer))
            {
                result = hit.point;

                if (Get.ClearViewTo(result, transform.position, wallsLayer))
                {
                    done = true;
                }
            }

            ++amount;
            if (amount > 15)
            {
                done = true;
            }
        }

        SetDestination(result);
        StartNavigating();

        if (Task.isInspected)
            Task.current.debugInfo = string.Format("({0}, {1})", destination.x, destination.z);

        return true;
    }

    /// <summary>
    /// Turns the actor about the vertical axis toward destination at 350 degrees per second, about
    /// 5.8 per frame at 60 fps. Succeeds within 0.2 of the target, or when a step crosses the
    /// target direction, at which point it snaps exactly onto it. Otherwise it stays running, and
    /// it does nothing while health is zero or below.
    /// </summary>
    [Task]
    public void AimAtDestination()
    {
        Vector3 toDestination = destination - transform.position;

        Vector3 normal = toDestination.normalized;

        if (actorController != null && actorController.actorHealth != null && actorController.actorHealth.CurrentHealth <= 0)
        {
            return;
        }

        // Weak Look At Limit To Target
        if (toDestination.magnitude > 0.2f)
        {
            // Mathf.Sign gives 1 for zero, so the axis is straight up or down; recomputing it
            // after the step and getting the opposite sign (dot of -1) means the turn passed the
            // target.
            Vector3 turnAxis = Vector3.up * Mathf.Sign(Vector3.Cross(transform.forward, normal).y);

            Quaternion newRotatiion = Quaternion.AngleAxis(350.0f * Time.deltaTime, turnAxis);
            transform.rotation = newRotatiion * transform.rotation;

            Vector3 currentAxis = Vector3.up * Mathf.Sign(Vector3.Cross(transform.forward, normal).y);

            float dot = Vector3.Dot(turnAxis, currentAxis);

            if (dot < 0.01f)
            {
                Quaternion rotation = Quaternion.FromToRotation(transform.forward, normal);

                transform.rotation = rotation * transform.rotation;

                Panda.Task.current.Succeed();
            }

            // Removes any tilt left by FromToRotation when the destination is at a different
            // height, so the actor stays upright.
            Quaternion rot = Quaternion.FromToRotation(transform.up, Vector3.up);
            transform.rotation = rot * transform.rotation;
        }
        else
        {
            Panda.Task.current.Succeed();
        }

        if (Task.isInspected)
            Task.current.debugInfo = string.Format("angle={0}", Vector3.Angle(normal, transform.forward));
    }

    /// <summary>
    /// Changes only destination; no rebuild happens here.
    /// </summary>
    [Task]
    public bool SetDestination(Vector3 p)
    {
        destination = p;

        if (Task.isInspected)
        {
            Task.current.debugInfo = string.Format("({0}, {1})", destination.x, destination.z);
        }

        return true;
    }

    /// <summary>
    /// Task wrapper that rebuilds the path immediately and succeeds.
    /// </summary>
    [Task]
    private bool DoCreateNewNavigationTree()
    {
        callNewTree();
        return true;
    }

    /// <summary>
    /// Succeeds once the squared distance from Update is at most 1, i.e. within 1 unit, but never
    /// on the tick it starts; otherwise it stays running.
    /// </summary>
    [Task]
    public void WaitArrival()
    {
        var T = Task.current;
        var d = myDistanceToDestination;

        if (!T.isStarting && myDistanceToDestination <= 1.0f)
        {
            T.Succeed();
            d = 0.0f;
        }

        if (Task.isInspected)
            T.debugInfo = string.Format("d-{0:0.00}", d);
    }
}
