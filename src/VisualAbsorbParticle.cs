/*
 * Moves a particle effect from where it was enabled toward a point half a unit above
 * followTransform over lerpTime seconds. It then stops emission and calls Recycle on the object
 * 1.5 s later.
 */
using UnityEngine;

public sealed class VisualAbsorbParticle : MonoBehaviour {

    [HideInInspector] public Transform followTransform;


    public float lerpTime = 1f;
    Vector3 startPos;
    public float currentLerpTime;
    bool gotIt;

    ParticleSystem ps;

    void OnEnable()
    {
        if (!ps)
        {
            ps = GetComponent<ParticleSystem>();
        }
        SetStartPos();
    }

    public void SetStartPos()
    {
        currentLerpTime = 0f;
        startPos = transform.position;
        gotIt = false;
        if (ps)
        {
            Get.SetEmission(ps, true);
        }
    }

    public void Update()
    {
        currentLerpTime += Time.deltaTime;
        if (currentLerpTime > lerpTime)
        {
            currentLerpTime = lerpTime;
            // gotIt makes the emission stop and the delayed Disappear happen once per run;
            // SetStartPos clears it on re-enable.
            if (!gotIt)
            {
                if (ps)
                {
                    Get.SetEmission(ps, false);
                }
                gotIt = true;
                Invoke("Disappear", 1.5f);
            }
        }
        float perc = currentLerpTime / lerpTime;
        // Ease-in curve: at half the time, perc is 1 - cos(π/4) ≈ 0.29, so the motion starts slow
        // and speeds up toward the target.
        perc = 1f - Mathf.Cos(perc * Mathf.PI * 0.5f);
        if (followTransform != null)
        {
            // The end point is 0.5 above the target and is read every frame, so a moving target is
            // still reached. The spawner sets followTransform.
            transform.position = Vector3.Lerp(startPos, Get.Above(followTransform.position, 0.5f), perc);
        }
    }

    public void Disappear()
    {
        gameObject.Recycle();
    }


}
