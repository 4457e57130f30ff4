/*
 * Counts enemy deaths near an altar as souls until a target is reached, then dims its light, stops
 * its particles and plays completion effects. Initialize subscribes EnemyDied to the game
 * manager's enemy-died event, and OnDisable unsubscribes. Each enabled altar sits in the static
 * Altars list and has an off-screen indicator. While the altar is incomplete, Update checks every
 * five seconds and asks the attached spawner to spawn when no tracked enemy is within 8 units.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public sealed class AltarController : MonoBehaviour {
	LocalizationUpdateText updateText;
	Light spotlight;
	ParticleSystem[] particles;
	bool init;
	public int SoulsToComplete;
	public int currentSouls;
	public float RangeToCount;

	/// <summary>
	/// True once currentSouls reaches SoulsToComplete, so a SoulsToComplete of 0 makes the altar
	/// count as completed straight after enabling.
	/// </summary>
	public bool IsCompleted{ get{ return SoulsToComplete <= currentSouls; } }

	public Transform spawnVisualSoulPrefab;
	public Transform CompletedParticlePrefab;

	/// <summary>
	/// Shared by all altars and holding only enabled ones; the Contains checks keep an altar from
	/// being listed twice.
	/// </summary>
	public static List<AltarController> Altars = new List<AltarController>();

	EnemySpawner spawner;
	TransformEvent enemyDiedEvent;
	float lastTimeSpawnedEnemies;

	void Start(){
		Initialize();
	}

	void OnEnable() {
		Initialize();

		// Every enable resets the count, light and particles, so re-enabling a completed altar
		// restarts it.
		currentSouls = 0;
		spotlight.DOIntensity(3.2f,0.05f);
		Get.SetEmission(particles,true);
		SetText();
		lastTimeSpawnedEnemies = Time.time;

		if(!Altars.Contains(this)){
			Altars.Add(this);
		}

		if (Greyman.OffScreenIndicator.instance != null) {
			Greyman.OffScreenIndicator.instance.AddIndicator (transform, 1);
		}
	}

	void OnDisable() {
		if (!ResourcesManager.isShuttingDown && Greyman.OffScreenIndicator.instance != null) {
			Greyman.OffScreenIndicator.instance.RemoveIndicator(transform);
		}

		if(Altars.Contains(this)){
			Altars.Remove(this);
		}

		// A disabled altar counts no kills; the next enable initializes it again, listener included.
		if (enemyDiedEvent != null) {
			enemyDiedEvent.RemoveListener(EnemyDied);
		}
		init = false;
	}

	void Initialize() {
		// Start and OnEnable both call this, and the flag keeps the listener from being added
		// twice; OnEnable runs first, so Start's call usually returns here.
		if(init) {
			return;
		}
		init = true;

		spawner = GetComponent<EnemySpawner>();

		spotlight = GetComponentInChildren<Light>();
		particles = GetComponentsInChildren<ParticleSystem>();
		updateText = GetComponentInChildren<LocalizationUpdateText>();
		enemyDiedEvent = GameManager.instance.EnemyDiedEvent;
		enemyDiedEvent.AddListener(EnemyDied);
	}

	public void EnemyDied(Transform enemy){
		// A completed altar takes no more souls.
		if(!IsCompleted && Get.DistanceTo(enemy,transform)<RangeToCount){
			SuckSoul(enemy.position);
		}
	}

	public void SuckSoul(Vector3 pos){
		currentSouls++;
		// The visual is spawned just below the altar rather than at the death position, and rises
		// into the altar.
		Transform _trans = spawnVisualSoulPrefab.Spawn (Get.Above (transform, -0.2f));
		_trans.GetComponent<VisualAbsorbParticle>().followTransform = transform;

		// The >= check makes Completed run on exactly the soul that reaches the target, because
		// EnemyDied stops calling this afterwards.
		if(currentSouls>=SoulsToComplete){
			Completed();
		}
		SetText();
		FMODManager.instance.AltarCapture(transform.position);
		updateText.transform.DOShakeScale(0.25f,0.3f,10,90,true);
	}

	/// <summary>
	/// Uses a fixed 8-unit radius, independent of RangeToCount, and skips null entries in the enemy
	/// list.
	/// </summary>
	public int enemiesCloseEnough(){
		int _multiply = 0;
		for(int i=0; i <GameManager.instance.CurrentEnemies.Count;i++){
			ActorHealth _check = GameManager.instance.CurrentEnemies[i];
			if (_check != null) {
				if(Get.DistanceTo(_check.transform,transform.position) < 8f){
					_multiply++;
				}
			}
		}
		return _multiply;
	}

	void OnDrawGizmosSelected () {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, RangeToCount);
	}

	void SetText(){
		// Shows the souls still needed, e.g. SoulsToComplete 10 and currentSouls 3 gives "7".
		updateText.variable =(SoulsToComplete -currentSouls).ToString();
		updateText.text = currentSouls < SoulsToComplete ? "{SACRIFICESOULS}":"{AltarCompleted}" ;
	}

	void Update () {
		// The timer resets only when this passes, so a completed altar never spawns again until
		// re-enabled.
		if(Get.IntervalElapsedSince(lastTimeSpawnedEnemies,5f) && !IsCompleted){
			lastTimeSpawnedEnemies= Time.time;
			Debug.Log("Checking enemies close enough " + (enemiesCloseEnough()));
			if(enemiesCloseEnough() <= 0){
				spawner.DoSpawn();
			}
		}
		// Editor-only keys: B completes a lit altar (intensity above 0.5) or restarts a dimmed one
		// through OnEnable; C forces a spawn.
		if(Application.isEditor){

			if(Input.GetKeyUp(KeyCode.B)){
				if(spotlight.intensity>0.5f){
					Completed();
				}else{
					OnEnable();
				}
			}
			if(Input.GetKeyUp(KeyCode.C)){
				spawner.DoSpawn();
			}
		}
	}

	void Completed(){
		spotlight.DOIntensity(0f,1f);
		Get.SetEmission(particles,false);
		SetText();
		CompletedParticlePrefab.Spawn(transform.position);

		if (!ResourcesManager.isShuttingDown && Greyman.OffScreenIndicator.instance != null) {
			Greyman.OffScreenIndicator.instance.RemoveIndicator(transform);
		}

		FMODManager.instance.AltarComplete(transform.position);
	}
}
