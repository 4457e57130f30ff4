/*
 * Tracks one player's combat and movement statistics during a run and turns them into a score.
 * SetPlayer hooks the handlers below to the player's gun, attack and health events, and each fired
 * projectile gets its own hit and wall listeners. Update accumulates distance travelled. At game
 * over, OutputToGameOver writes the stats and score to the menu, then either submits to Game Jolt
 * or hands the score to the guest submit button.
 */
using UnityEngine;

using UnityEngine.Events;

using CodeStage.AntiCheat.ObscuredTypes;
using GameJolt.API;

public sealed class PlayerStats : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static PlayerStats myPlayerStats;

	/// <summary>
	/// Percentage of shots that did not hit a wall, computed in integer math; e.g. 10 fired and 3
	/// missed gives 700/10 = 70. With no shots it returns 0 instead of dividing by zero.
	/// </summary>
	public int accuracy {
		get {
			if (shotsFired <= 0) return 0;
			return Mathf.FloorToInt((float)((shotsFired-shotsMissed) * 100/shotsFired));
		}
	}
	/// <summary>
	/// Net damage (dealt minus taken from enemies) scaled by accuracy, with the multiplier floored
	/// at 0.5 and the result clamped to 0. E.g. 500 dealt, 100 taken and 30% accuracy gives 400 ×
	/// 0.5 = 200; at 80% it gives 320.
	/// </summary>
	public int score {
		get {
			ObscuredInt totalScore = damageDealt - damageTakenEnemiesOnly;
			Debug.Log(damageDealt + " - " + damageTakenEnemiesOnly + " = " + totalScore);
			float scoreMulti = Mathf.Max(0.5f, (float)(accuracy/100f));
			ObscuredInt totalScorePostMulti = Mathf.FloorToInt(totalScore * scoreMulti);
			if (totalScorePostMulti <= 0) totalScorePostMulti = 0;
			return totalScorePostMulti;
		}
	}

	public float distanceTravelled;
	public PlayerController myPlayerController;

	public  ObscuredInt shotsFired =0;
	public  ObscuredInt shotsMissed =0;
	public  ObscuredInt enemiesKilled =0;
	public  ObscuredInt damageTaken =0;
	public  ObscuredInt damageDealt =0;
	public  ObscuredInt damageTakenEnemiesOnly =0;

	void Awake () {
		myPlayerStats = this;
	}

	void OnEnable () {
		lastCheckedDistance = Time.time;
	}

	public void ResetStats () {
		shotsFired = 0;
		shotsMissed = 0;
		enemiesKilled = 0;
		damageTaken = 0;
		damageDealt = 0;
		damageTakenEnemiesOnly = 0;
		distanceTravelled = 0f;
	}

    /// <summary>
    /// Lines are written in a fixed order: shots, accuracy, kills, enemy damage taken, then
    /// whole-number distance.
    /// </summary>
    public void OutputToGameOver () {
		MenuManager.get.gameOverStatsText.text = shotsFired.ToString();
		MenuManager.get.gameOverStatsText.text += System.Environment.NewLine;
		MenuManager.get.gameOverStatsText.text += accuracy + Get.Sized("%", -5);
		MenuManager.get.gameOverStatsText.text += System.Environment.NewLine;
		MenuManager.get.gameOverStatsText.text += enemiesKilled;
		MenuManager.get.gameOverStatsText.text += System.Environment.NewLine;
		MenuManager.get.gameOverStatsText.text += damageTakenEnemiesOnly;
		MenuManager.get.gameOverStatsText.text += System.Environment.NewLine;
		MenuManager.get.gameOverStatsText.text += Mathf.FloorToInt(distanceTravelled);

		MenuManager.get.gameOverScoreText.text = "<size=-6>"+ "{SCORE}" + ":</size> <color=#FFB74B>" + score + "</color>"; 

		// Without a logged-in user, the score is stored on the menu for a later SubmitGuestScore.
		if (loggedJolt) {
			SubmitToGamejolt ();
			MenuManager.get.ButtonGuestScoreSubmit.gameObject.SetActive (false);
		} else {
			MenuManager.get.guestScore = score;
			MenuManager.get.ButtonGuestScoreSubmit.gameObject.SetActive (true);
		}
	}

	public static bool loggedJolt {
		get {
			// True only when the Game Jolt manager exists and has an authenticated current user.
			return (GameJolt.API.Core.MonoSingleton<Manager>.Instance != null &&  GameJolt.API.Core.MonoSingleton<Manager>.Instance.CurrentUser != null && GameJolt.API.Core.MonoSingleton<Manager>.Instance.CurrentUser.IsAuthenticated);
		}
	}

	public void SubmitToGamejolt () {
		int scoreValue = score;
		string extraData = score.ToString();
		int tableId = 290481;
		string name = string.Empty;

		Debug.Log("Checking if Gamejolt logged " + loggedJolt);
		if (loggedJolt) {
			Scores.Add(scoreValue, extraData, tableId, name, (bool success) => {
				Debug.Log(string.Format("Score Add {0}.", success ? "Successful" : "Failed"));
			});
		}
	}

	public void SubmitGuestScore (string guestName, ObscuredInt guestScoreToSubmit) {
		Scores.Add((int)guestScoreToSubmit, guestScoreToSubmit.ToString(), guestName, 290481, string.Empty, (bool success) => {
			Debug.Log(string.Format("Score Guest Add {0}.", success ? "Successful" : "Failed"));
		});
		MenuManager.get.ButtonGuestScoreSubmit.gameObject.SetActive (false);
	}

	float lastCheckedDistance;
	Vector3 lastPositionChecked;
	/// <summary>
	/// Samples position every 0.3 seconds while the game runs and the player is alive. Steps of 4
	/// units or more are discarded. The first sample measures from the zero vector, so it is
	/// dropped if the player starts far from the origin.
	/// </summary>
	public void Update () {
		if (GameManager.instance != null && GameManager.instance.gameState == GameState.Running) {
			if (myPlayerController != null && myPlayerController.actorState == ActorState.Alive) {
				if (Get.IntervalElapsedSince(lastCheckedDistance,0.3f)) {
					lastCheckedDistance = Time.time;

					float distanceMoved = Get.DistanceTo(lastPositionChecked,myPlayerController.transform.position);
					lastPositionChecked = myPlayerController.transform.position;
					if (distanceMoved < 4f) {
						distanceTravelled += distanceMoved;
					}
				}
			}
		} 
	}

	/// <summary>
	/// Optionally clears stats, then subscribes the handlers to the new player's events. A null
	/// player keeps the current one.
	/// </summary>
	public void SetPlayer (PlayerController newPlayer, bool resetStats = false) {
		if (resetStats) ResetStats();
		if (newPlayer != null) {
			myPlayerController = newPlayer;
			ActorGun myGun = newPlayer.actorAttack as ActorGun;
			if (myGun != null) {
				myGun.SpawnProjectileEvent.AddListener(Shot);
			}

			newPlayer.actorAttack.AttackKilledEvent.AddListener(KilledEnemy);
			newPlayer.actorHealth.TookDamageAction.AddListener(TookDamage);
			newPlayer.actorHealth.TookDamageByActorAction.AddListener(TookByActorDamage);
		}
	}

	/// <summary>
	/// Subscribes to each projectile, so its hits add to damageDealt and wall hits count as misses.
	/// </summary>
	public void Shot (ProjectileController projController) {
		if (projController != null) {
			projController.DidDamageEvent.AddListener( DidDamage);
			projController.ProjectileHitWallEvent.AddListener(MissedShot);
		}
		shotsFired++;
	}

	public void TookByActorDamage (int tookDamage) {
		damageTakenEnemiesOnly += tookDamage;
	}

	/// <summary>
	/// Counts damage from every source. Only the separate enemy-damage total in TookByActorDamage
	/// affects the score.
	/// </summary>
	public void TookDamage (int tookDamage) {
		CameraManager.instance.doShake(0.015f);
		damageTaken += tookDamage;
	}

	public void DidDamage (int amountDamage) {
		damageDealt += amountDamage;
	}

	public void MissedShot (ProjectileController missedProj) {
		shotsMissed++;
	}

	public void KilledEnemy (ActorHealth enemyKilled, Transform me, int attackerID) {
		enemiesKilled++;
	}
}

/// <summary>
/// Concrete subclasses of generic UnityEvent, so that Unity can serialize them.
/// </summary>
[System.Serializable]
public class MyIntEvent : UnityEvent<int> { }
[System.Serializable]
public class UProjectileEvent : UnityEvent<ProjectileController> { }
