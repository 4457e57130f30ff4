/*
 * Every 0.2 s, as paced by Get.IntervalElapsedSince, Update rebuilds visibles from
 * ActorHealth.HealthActors, skipping null entries and actors sharing this object's
 * ActorController. It keeps actors within longFieldDistance that are either within
 * closeFieldDistance or inside the view cone with a clear HasLoS ray against blockerMask. Start
 * must run first so actorController is cached before any self-check.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AIVisionHelper : MonoBehaviour
{
	public LayerMask visibleMask;
    public LayerMask blockerMask;
    public float fieldOfView = 90;

    private ActorController actorController;

    public float closeFieldDistance = 1;
    public float longFieldDistance = 10;

	private float lastTimeCheckedVisible;

	public List<ActorHealth> visibles = new List<ActorHealth>();

    public ActorHealth shooter;
    public float lastBulletSeenTime;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 1, 0, 0.75f);
        Gizmos.DrawWireSphere(transform.position, longFieldDistance);
    }

    void UpdateVisibility()
	{
		// Clearing first means an actor that leaves view drops out on the next pass.
		visibles.Clear();
		
		foreach (var h in ActorHealth.HealthActors)
		{
            if (h == null) continue;
            // An actor with the same controller as this one is itself, so it is skipped.
            if (h.actorController == actorController) continue;
			if (!Get.IsInRangeIgnoreY(h.transform, transform, longFieldDistance)) continue;
			
            var g = h.gameObject;

            bool visible = false;
            if (g != null)
            {
                float angle = Vector3.Angle(transform.forward, g.transform.position - transform.position);
                bool isClose = Get.IsInRange(g.transform.position, transform.position, closeFieldDistance);
                // fieldOfView is the full cone and Vector3.Angle gives 0 to 180, so 90 allows 45
                // degrees to each side.
                bool inAngle = Mathf.Abs(angle) <= fieldOfView * 0.5f;
                // A close actor counts as seen whatever its angle or any blockers.
                visible = isClose || (inAngle && HasLoS(g.gameObject));
            }
            if (visible)
			{
				if (!visibles.Contains(h)) visibles.Add(h);
			}
		}
	}
	
	bool HasLoS(GameObject target)
	{
		return Get.ClearViewTo (Get.Above (this.transform, 0.1f), Get.Above (target.transform, 0.1f), blockerMask);
	}
	
	void Start()
    {
        actorController = GetComponentInParent<ActorController>();
        lastBulletSeenTime = float.NegativeInfinity;
    }
	
	void Update()
	{     
		if (Get.IntervalElapsedSince(lastTimeCheckedVisible, 0.2f))
		{
			UpdateVisibility();
			lastTimeCheckedVisible = Time.time;
		}
	}
}
