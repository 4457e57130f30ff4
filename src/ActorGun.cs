/*
 * Projectile weapon built on ActorAttack. Attack checks a 0.8-second start grace period, the
 * modified cooldown and any release still in progress, then ReleaseAttack marks the release and
 * runs DoAttack as a MEC coroutine tied to this GameObject. DoAttack plays the release animation,
 * turns the owning actor toward dir and spawns the projectile. It then waits a frame, tweens the
 * weapon back with DOTween, fires ReleaseAttackEvent and clears both attack flags. PrepareAttack
 * is the optional wind-up: it sets _attacking, poses the weapon and, with useChargeTime, schedules
 * a release after chargeTime.
 */
using System;
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using UnityEngine.Events;
using BitStrap;
using System.Linq;
using DG.Tweening;
using MEC;

[Serializable]
public class ProjectileEvent : UnityEvent<ProjectileController> { }

public class ActorGun : ActorAttack {
	
	/// <summary>
	/// Delay before ReleaseChargedAttack; it is private and fixed at 1 second.
	/// </summary>
	private float chargeTime = 1;
	private float recoverTime = 1;
	public bool useChargeTime = false;
	public ProjectileController projectilePrefab;	
	public Transform spawnPosition;
	public Transform aimer;
    public ProjectileEvent SpawnProjectileEvent = new ProjectileEvent();
	public Transform Weapon;
	public bool RepositionWeapon = false;

	/// <summary>
	/// Rest pose captured in Start and restored by the tweens in DoAttack.
	/// </summary>
	private Vector3 originalWeaponPos;
	private Quaternion originalWeaponRot;

    // Use this for initialization

    public override void Start() {
        base.Start();
		if (Weapon)
		{
			originalWeaponPos = Weapon.transform.localPosition;
			originalWeaponRot = Weapon.transform.localRotation;

		}
	}

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!ResourcesManager.isShuttingDown)
        {
            SpawnProjectileEvent.RemoveAllListeners();
        }
    }
	

    public override void Attack(Vector3 dir, int id = 0)
    {

    	// Copies baseCooldown in on every call, so later changes to it take effect at the next
    	// attack.
    	if (this.baseCooldown != cooldown.OriginalValue)
    	{
			this.cooldown.OriginalValue = this.baseCooldown;
		}

        if (!Get.IntervalElapsedSince(this.initializedTime, 0.8f)) {
			return;
		}

        if (!Get.IntervalElapsedSince(lastAttack, cooldown.ModifiedValue)) {
			return;
		}

        // Blocks another shot until DoAttack for the previous one has finished.
        if (this._attackingReleased) {
			return;
		}

		// Stamped before the release; DoAttack stamps it again once the projectile is out.
		lastAttack = Time.time;

        ReleaseAttack(dir, id);
    }
    
    public override void PrepareAttack()
    {

        if (!Get.IntervalElapsedSince(this.initializedTime, 0.8f)) {
			return;
		}

        // Needs a 0.12-second gap since the last attack; stamping lastAttack below then restarts
        // the cooldown that Attack checks.
        if (!Get.IntervalElapsedSince(lastAttack, 0.12f)) {
			return;
		}
        if (RepositionWeapon && this.Weapon) {
			this.Weapon.transform.localPosition = new Vector3(0.13f, -0.162f, -0.064f);
			this.Weapon.transform.localRotation = Quaternion.Euler(331f, 349f, 34.85f);

        }
		
		_attacking = true;
		lastAttack = Time.time;
			
		PrepareAttackEvent.Invoke();

		if (actorController != null && actorController.animatorHelper != null)
		{
			actorController.animatorHelper.StartAttack();
		}
		// Invoke finds the method by its name string, so renaming ReleaseChargedAttack breaks this
		// call; the charged release also skips Attack's checks.
		if (useChargeTime)
			Invoke("ReleaseChargedAttack", chargeTime);
	}

	// Invoke calls only methods without parameters: the charged shot goes where the gun faces.
	void ReleaseChargedAttack() {
		ReleaseAttack(transform.forward);
	}

	public override void FixedUpdate() {
		// aiming/calibrating 
        if (Attacking)
        {
        	if (aimer && actorController)
        		aimer.transform.rotation = actorController.transform.rotation;
        }
    }
	public void ReleaseAttack(Vector3 dir, int id = 0) {
		// Set before the coroutine starts, so Attack refuses overlapping calls right away.
		_attackingReleased = true;
		ActuallyReleaseAttack(dir, id);
	}

    IEnumerator<float> waitAndRelease(Vector3 dir, int id = 0) {
        yield return Timing.WaitForSeconds(0.1f);
            ActuallyReleaseAttack(dir, id);

    }
    public void ActuallyReleaseAttack(Vector3 dir, int id = 0)
    {
        // CancelWith ties the coroutine to this GameObject through MEC, so it ends along with it.
        Timing.RunCoroutine(DoAttack(dir, id).CancelWith(this.gameObject));
    }

    public IEnumerator<float> DoAttack(Vector3 dir, int id = 0)
    {
        if (actorController != null && actorController.animatorHelper != null)
        {
            actorController.animatorHelper.ReleaseAttack();
        }

            // For Projectiles AND Pointers
            if (actorController)
            actorController.transform.LookAt(transform.position + dir, Vector3.up);

            // Projectile
            SpawnProjectile(dir, id);
            // In MEC, yield return 0 waits one frame before the weapon is tweened back and the
            // flags are cleared.
            yield return 0;
            if (RepositionWeapon && this.Weapon) {
                this.Weapon.DOLocalMove(originalWeaponPos, 0.2f);
                this.Weapon.DOLocalRotate(originalWeaponRot.eulerAngles, 0.2f);

                // The scale shake can leave the weapon's scale changed, so ResetWeaponScale sets
                // it back to one when the tween completes.
                this.Weapon.DOShakeScale(0.3f, 0.25f, 10, 90, true).OnComplete(ResetWeaponScale);
            }

			lastAttack = Time.time;

        ReleaseAttackEvent.Invoke();
		_attacking = false;		
		_attackingReleased = false;
	}

	void ResetWeaponScale()
    {
        this.Weapon.transform.localScale = Vector3.one;
    }

	void ResetWeaponPos()
	{
		if (RepositionWeapon && this.Weapon) {
			this.Weapon.localPosition = originalWeaponPos;
			this.Weapon.localRotation = originalWeaponRot;
		}
	}

	public void SpawnProjectile(Vector3 dir, int id = 0)
	{
		if (projectilePrefab == null)
			return;
	  	
        // Prevent the AI from shooting the ground
        dir.y = 0;

        // Spawn projectile
        Vector3 position = spawnPosition != null ? spawnPosition.transform.position : (Get.Above(transform.position, 0.55f) + transform.forward * 0.55f);

        // Without a spawnPosition, the projectile appears 0.55 above and 0.55 ahead of the gun,
        // with dir already flattened.
        ProjectileController ball = projectilePrefab.Spawn(position);
        ball.owner = this;
        ball.Owner = actorController != null ? actorController.transform : this.transform;
        // The projectile faces the flattened dir, while startShoot below receives the gun's
        // forward and 150.
        ball.transform.LookAt(ball.transform.position + dir);

		ball.startShoot(transform.forward, 150.0f);		
		
		if (actorController != null)
		{
            ball.Owner = actorController.transform;			
		}
        // Listeners receive each projectile after its owner fields have been set.
        SpawnProjectileEvent.Invoke(ball);
	}
}
