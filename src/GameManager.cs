/*
 * Runs one play session as a persistent singleton. It applies map-generation settings chosen by
 * difficulty, spawns the player and enemies, and keeps a list of live enemies. StartGame places
 * the player and ramps the camera follow speed. Player death leads to GameOver, and reaching a
 * door leads to NextLevel; both run DoCleanUp, which zooms toward posPlayerDeath, waits, then
 * recycles actors and projectiles. NextLevel also passes DoCleanUp a callback that builds the next
 * map. A MEC coroutine started in Start checks every player's Start button each frame and calls
 * Pause or Unpause depending on gameState.
 */
using System.Collections;using System.Collections.Generic;
using System;using System.Reflection;using DG.Tweening;using MEC;
using Rewired;using UnityEngine;using UnityEngine.Events;

public sealed class GameManager : MonoBehaviour {
    #region Fields
    private static GameManager _instance;
    public CelularAutomata celularAutomata;
    public List<CelularAutomataSettings> celularAutomataSettings = new List<CelularAutomataSettings>();
    /// <summary>
    /// Read by currentDifficulty; NextLevel increments it once per cleared level.
    /// </summary>
    public int levelsPassed;
    [HideInInspector]public MenuController pauseCamera;
    public GameState gameState;
    private float lastTimeHurtAllPlayers;
    public GameObject ParticleSpawnPrefab;
    [HideInInspector]public TransformEvent EnemySpawnEvent = new TransformEvent();
    [HideInInspector]public TransformEvent EnemyDiedEvent = new TransformEvent();
    /// <summary>
    /// Filled by SpawnEnemy and emptied by EnemyDied and RemoveAllPlayersAndEnemies.
    /// </summary>
    public List<ActorHealth> CurrentEnemies = new List<ActorHealth>();
    /// <summary>
    /// Kept so StartGame can kill an earlier follow-speed tween and stop it from writing
    /// followSpeed.
    /// </summary>
    private Tweener CameraLerpTween;
    private float originalCameraLerpSpeed;
    /// <summary>
    /// Point the camera zooms to in DoCleanUp: the player's position from MainPlayerDied, or the
    /// door from NextLevel.
    /// </summary>
    private Vector3 posPlayerDeath;
    /// <summary>
    /// Created on first use by CreateContainer as a child of this object.
    /// </summary>
    private Transform instantiatorContainer;
    #endregion

    // Properties
    public static GameManager instance {
        get {
            // On first access it searches the scene; if none is found, it clones the prefab from
            // ResourcesManager. During shutdown or outside play mode it returns null instead of
            // creating one.
            if (_instance == null) {
                _instance = FindObjectOfType<GameManager>();
                if (!_instance && !ResourcesManager.isShuttingDown && Application.isPlaying){
                    GameObject _object = Instantiate(ResourcesManager.get.gameManager.gameObject);
                    _object.name = "_GameManager";
                    _instance = _object.GetComponent<GameManager>();
                }
                // Keeps the manager alive across scene loads, so its fields and the pause
                // coroutine persist.
                if (_instance) DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public int currentDifficulty {
        // levelsPassed / 2 is already integer division, so 0 and 1 give 0, 2 and 3 give 1, and 5
        // gives 2.
        get { return Mathf.FloorToInt(levelsPassed / 2); }
    }

    public void Update() {

    }

    void Start() {
        // This loop never ends; it runs for the manager's lifetime.
        Timing.RunCoroutine(checkForPause());
        if(celularAutomata && celularAutomataSettings.Count > 0){                
                SetCelularAutomataSettings(0);
        }
    }

    public void SetCelularAutomataSettings(int settings){
        // Indices past the end are clamped to the last entry, so with 3 settings a difficulty of 5
        // uses entry 2.
        if(settings >= celularAutomataSettings.Count){
            settings = celularAutomataSettings.Count - 1;
        }
                // Copies the chosen entry into the automaton; it is expected to take effect the
                // next time a map is generated.
                celularAutomata.MAP_WIDTH = celularAutomataSettings[settings].MaxWidth;
                celularAutomata.MAP_HEIGHT = celularAutomataSettings[settings].MaxHeight;
                celularAutomata.WALL_PERCENTAGE = celularAutomataSettings[settings].WallPct;
                celularAutomata.maxAltars = celularAutomataSettings[settings].MaxAltars;
                celularAutomata.maxRandomSpawn = celularAutomataSettings[settings].maxRandomSpawn;
    }

    public void StartGame() {
        //reset blank instantiator
        BlankInstantiator();
        CameraManager.instance.ForceStopShake();
        // Picks a random SpawnPoint; the camera start position below is derived from the same
        // point.
        Vector3 startPositionPlayer = Get.GetRandom<SpawnPoint>(SpawnPoint.get).transform.position;
        PlayerController player = ResourcesManager.get.playerPrefab.Spawn(startPositionPlayer);
        if(player && PlayerStats.myPlayerStats != null){
            PlayerStats.myPlayerStats.SetPlayer(player,false);
            // Player death routes through MainPlayerDied, which schedules GameOver.
            if(player.actorHealth != null) player.actorHealth.DeathAction.AddListener(MainPlayerDied);
        }
        if (CameraManager.instance != null && CameraManager.instance.cameraManager != null) {
            Transform cameraTransform = CameraManager.instance.cameraManager.transform;
            // Places the camera 2 units above and 2 behind the spawn before follow begins.
            cameraTransform.position = (startPositionPlayer + new Vector3(0, 2, -2));
            float originalSpeed = CameraManager.instance.followSpeed;

            CameraManager.instance.followSpeed = 0.3f;

            if (CameraLerpTween != null) CameraLerpTween.Kill();

            // Follow speed starts at 0.3, waits 1 second, then tweens back to its previous value
            // over 5 seconds.
            CameraLerpTween = DOTween.To(x => { CameraManager.instance.followSpeed = x; }, 0.3f, originalSpeed, 5f).SetDelay(1f);
        }
        // Called by name, so renaming FadeClear breaks this call without any compile error.
        Invoke("FadeClear",0.5f);

        // Pause only acts while the state is Running, so pausing becomes possible from here on.
        gameState = GameState.Running;
        MainCanvas.instance.ShowGameplayCanvas(0.5f);
    }

    public void FadeClear(){
        FaderManager.Fade(0f,1f);
    }

    private void CreateContainer(){
        GameObject container = new GameObject("InstantiatorContainer");
        container.transform.position = Vector3.zero;
        container.transform.SetParent(transform);
        instantiatorContainer = container.transform;
    }

    public void BlankInstantiator() {
        if (instantiatorContainer == null) CreateContainer();

        // Clears the container, which holds objects passed in through ToOrganizer.
        foreach (Transform child in instantiatorContainer){
            child.Recycle();
        }
    }

    public Transform SpawnEnemy(Transform enemyPrefab, Vector3 spawnPoint) {
        Transform child = enemyPrefab.Spawn(spawnPoint);
        if (!child) return null;
        ActorHealth childHealth = child.GetComponent<ActorHealth>();
        // Prunes null and hidden entries before adding, so the list reflects only current enemies.
        CurrentEnemies.RemoveNullEntries();
        CurrentEnemies.RemoveHiddenEntries();
        if (childHealth) {
            // The Contains check stops duplicates if Spawn returns an instance already in the
            // list.
            if(!CurrentEnemies.Contains(childHealth))CurrentEnemies.Add(childHealth);
            // On death, EnemyDied drops the enemy and raises EnemyDiedEvent.
            childHealth.DeathAction.AddListener(EnemyDied);
        }
        EnemySpawnEvent.Invoke(child);
        // The spawn effect appears 0.15 above the spawn point.
        if(ParticleSpawnPrefab != null)ParticleSpawnPrefab.Spawn(spawnPoint.Above(0.15f));
        return child;
    }

    public void EnemyDied(ActorHealth enemy, Transform Attacker, int attackerid) {
        if(CurrentEnemies.Contains(enemy))CurrentEnemies.Remove(enemy);
        if(enemy != null)EnemyDiedEvent.Invoke(enemy.transform);
    }

    public void ToOrganizer(Transform newObj) {
        if (!instantiatorContainer) CreateContainer();
        newObj.transform.SetParent(instantiatorContainer);
    }

    public void MainPlayerDied(ActorHealth myActorHealth, Transform attacker, int attackerID) {
        // Saved so DoCleanUp zooms to where the player died; GameOver follows 1 second later.
        posPlayerDeath = myActorHealth.transform.position;
        Invoke("GameOver", 1);
    }

    public void QuitGame() {
        MenuManager.get.GoMenu();
        Timing.RunCoroutine(DoCleanUp());
    }

    public void NextLevel(Vector3 posDoor) {
        // Transitioning blocks Pause, which requires Running, during the level change.
        gameState = GameState.Transitioning;
        posPlayerDeath = posDoor;
        FaderManager.Fade(1f, 1f, false);
        FaderManager.get.DoLoading(true,0.75f);
        FaderManager.get.SetLoading(0,10);
        // For example, with levelsPassed at 3 this becomes 4, and the settings index becomes 2.
        levelsPassed++;
        if(celularAutomata && celularAutomataSettings.Count > 0){                
                SetCelularAutomataSettings(currentDifficulty);
        }

        // The new map is built only after cleanup has removed the old actors.
        Timing.RunCoroutine(DoCleanUp(()=>{
            MenuManager.get.celularAutomata.CreateAndSpawnMap();
        }));
        FMODManager.instance.NextLevelSound();
    }

    public void GameOver() {
        CameraManager.instance.doShake(0.5f);
        MenuManager.get.GoGameOver();
        Timing.RunCoroutine(DoCleanUp());
    }

    public IEnumerator<float> DoCleanUp(Action cleanedMapCallback = null) {

        CameraManager.instance.ZoomIn(posPlayerDeath, 8);
        MainCanvas.instance.HideGameplayCanvas(0.5f);

        // Objects are removed only after 0.4 seconds of the zoom and canvas hide have played.
        yield return Timing.WaitForSeconds(0.4f);
        CameraManager.instance.ForceStopShake();

        if (LevelSerializer.instance != null && LevelSerializer.instance.TempRoomSystems != null)
            LevelSerializer.instance.TempRoomSystems.BlankInstantiator();

        RemoveAllPlayersAndEnemies();
        // Runs last, after all actors and projectiles have been recycled.
        if(cleanedMapCallback != null) cleanedMapCallback.Invoke();

    }

    public void RemoveAllPlayersAndEnemies() {
        // Iterating backward keeps indexes valid if Recycle removes the entry from Actors.
        for (int i = ActorController.Actors.Count - 1; i >= 0; i--) {
            if (ActorController.Actors[i].actorHealth && CurrentEnemies.Contains(ActorController.Actors[i].actorHealth))
                CurrentEnemies.Remove(ActorController.Actors[i].actorHealth);
            ActorController.Actors[i].Recycle();
        }
        for (int i = ProjectileController.Projectiles.Count - 1; i >= 0; i--) {
            ProjectileController.Projectiles[i].Recycle();
        }
    }

    IEnumerator<float> checkForPause() {
        while (true) {
            // Any player pressing Start toggles the pause, but only in the Running or Paused
            // states.
            if (PlayerController.Players.Count > 0 && GetButtonDownAllPlayers("Start")) {
                if (gameState == GameState.Running) Pause();
                else if (gameState == GameState.Paused) Unpause();
            }

            // Yielding 0 resumes the loop on the next frame.
            yield return 0f;
        }
    }

    public void Pause() {
        if (PlayerController.Players.Count <= 0)
            return;
        if (FaderManager.isFading)
            return;
        if (instance.gameState != GameState.Running)
            return;

        // Pausing is refused when every player is dead, so the game-over flow cannot be
        // interrupted.
        int playersAlive = 0;
        for (int i = 0; i < PlayerController.Players.Count; i++) {
            if (PlayerController.Players[i].actorState == ActorState.Alive)
                playersAlive++;
        }

        if (playersAlive == 0)
            return;

        // The pause menu is instantiated once and then reused by toggling its active state.
        if (!ResourcesManager.isShuttingDown && Application.isPlaying && !pauseCamera) {
            GameObject _object = Instantiate(ResourcesManager.get.pauseMenu.gameObject);
            _object.name = "_PauseCamera";
            pauseCamera = _object.GetComponent<MenuController>();
        }

        if (pauseCamera) {
            // Each pause resets the selection to the first button and enlarges it to 1.2 times its
            // size.
            pauseCamera.currentMenuIndex = 0;
            pauseCamera.buttons[0].buttonSelected();
            pauseCamera.buttons[0].scaleToTransform.localScale = Vector3.one * 1.2f;
            pauseCamera.gameObject.SetActive(true);
            Cursor.visible = true;
            pauseCamera.SetTimeSinceActivation();
        }

        IList<Rewired.Player> players = ReInput.players.Players;

        // Stops vibration on every joystick that supports it, so controllers do not keep rumbling
        // while paused.
        foreach (var item in players){
            foreach(var joy in item.controllers.Joysticks){
                if(joy.supportsVibration){
                    joy.SetVibration(0,0);
                }
            }
        }

        gameState = GameState.Paused;
        CustomTimeManager.Instance.Pause(0.2f);
    }

    public void Unpause() {
        if (pauseCamera){
            pauseCamera.SetTimeSinceActivation();
            pauseCamera.gameObject.SetActive(false);
        }

        gameState = GameState.Running;
        CustomTimeManager.Instance.Play(0.7f, 1f);
    }

    /// <summary>
    /// Returns true on the first player found who pressed any button this frame.
    /// </summary>
    public bool GetAnyButtonDownAllPlayers(){
        if(ReInput.players==null) return false;
        for(int i=0;i<ReInput.players.AllPlayers.Count;i++){
            if(ReInput.players.AllPlayers[i].GetAnyButtonDown()) 
                return true;
        }
        return false;
    }

    public bool GetButtonDownAllPlayers(string name){
        if(ReInput.players==null) return false;
        for(int i=0;i<ReInput.players.AllPlayers.Count;i++){
            if(ReInput.players.AllPlayers[i].GetButtonDown(name))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first non-zero value in player order; for example, if player 0 reads 0 and
    /// player 1 reads -0.5, the result is -0.5.
    /// </summary>
    public float GetAxisAllPlayers(string axisName){
        if(ReInput.players==null) return 0;
        for(int i=0;i<ReInput.players.AllPlayers.Count;i++){
            float val = ReInput.players.AllPlayers[i].GetAxis(axisName);
            if(val > 0 || val < 0)
                return val;
        }
        return 0;
    }

    /// <summary>
    /// Same scan as GetAxisAllPlayers, fixed to the "Vertical" axis.
    /// </summary>
    public float GetAxisVerticalAllPlayers(){
        if(ReInput.players==null) return 0;
        for(int i=0;i<ReInput.players.AllPlayers.Count;i++){
            float val = ReInput.players.AllPlayers[i].GetAxis("Vertical");
            if(val > 0 || val < 0)
                return val;
        }
        return 0;
    }

    /// <summary>
    /// Same scan as GetAxisAllPlayers, fixed to the "Horizontal" axis.
    /// </summary>
    public float GetAxisHorizontalAllPlayers(){
        if(ReInput.players==null) return 0;
        for(int i=0;i<ReInput.players.AllPlayers.Count;i++){
            float val = ReInput.players.AllPlayers[i].GetAxis("Horizontal");
            if(val > 0 || val < 0)
                return val;
        }
        return 0;
    }
}
