/*
 * Drives the game's top-level screen flow: the main menu, its options, customize and credits
 * panels, the move into gameplay, the game-over screen and the return to the menu. Awake caches
 * the panels' CanvasGroups and hides the main menu, then the firstStart coroutine flies the camera
 * in and fades the menu up. The public Go methods start MEC coroutines that chain fader fades,
 * camera tweens and scene activation with fixed waits between steps. GameManager's gameState acts
 * as a shared lock: GoPlay sets it to Transitioning, and GoPlay, GoMenu and GoGameOver all return
 * early while it holds that value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public sealed class MenuManager : MonoBehaviour {
  /// <summary>
  /// Static handle to the instance, assigned in Awake.
  /// </summary>
  public static MenuManager get;
  public MenuController mainMenuController;
  public MenuController GameOverMenuController;
  public MenuController OptionsMenuController;
  public MenuController CustomizeMenuController;
  public MenuController CreditsMenuController;
  
  /// <summary>
  /// CanvasGroups taken from the matching MenuControllers in Awake; fading their alpha and toggling
  /// interactable and blocksRaycasts shows or hides each panel.
  /// </summary>
  private CanvasGroup menuControllerCG;
  private CanvasGroup CustomizeMenuControllerCG;
  private CanvasGroup optionsControllerCG;
  private CanvasGroup creditsControllerCG;
  public GameObject MenuScene;
  public GameObject GameplayScene;
  public GameObject GameoverScene;

  public TMPro.TextMeshProUGUI gameOverStatsText;
  public LocalizationUpdateText gameOverScoreText;

  public Transform mainMenuCharacter;
  public Transform CameraGameOverPosToStart;
  public Transform CameraPosGoToPlay;
  public Transform CameraPosToStart;
  public Transform CameraPosToOptions;
  public Transform mainMenuCharacterRotation;
  public Transform optionsCharacterRotation;
  
  public LevelSerializer levelSerializar;
  public CelularAutomata celularAutomata;
  public RoomTileSystems roomTileSystems;
  
  public TextMeshProUGUI LeaderboardsUgui;
  public TMP_InputField guestNameInput;
  public GameObject GameJoltButton;
  public GameObject WhatNameGuestScore;
  public GameObject ButtonGuestScoreSubmit;
  public string guestName;
  public Light MacLight;
  /// <summary>
  /// Score sent by SubmitGuestScore; nothing in this class assigns it.
  /// </summary>
  public ObscuredInt guestScore;
  void Awake(){
    get = this;
    
    // Snaps the camera's top-level parent to the start pose, so the tween in firstStart flies from
    // there to the menu's camera position.
    if(CameraPosToStart != null)
      Get.GetMostParent(Camera.main.transform).position = CameraPosToStart.position;
    if(CameraPosToStart != null)
      Get.GetMostParent(Camera.main.transform).rotation = CameraPosToStart.rotation;

    optionsControllerCG = OptionsMenuController.GetComponent<CanvasGroup>();
    CustomizeMenuControllerCG = CustomizeMenuController.GetComponent<CanvasGroup>();
    creditsControllerCG = CreditsMenuController.GetComponent<CanvasGroup>();
    menuControllerCG = mainMenuController.GetComponent<CanvasGroup>();
    // The main menu starts invisible and disabled; firstStart re-enables it and fades it in once
    // the camera has nearly arrived.
    menuControllerCG.alpha = 0;
    mainMenuController.enabled = false;
    // The extra light is switched on for macOS players and for quality levels 0 and 1.
    if(Application.platform == RuntimePlatform.OSXPlayer || QualitySettings.GetQualityLevel() <= 1){
      MacLight.enabled = true;
    }
    Timing.RunCoroutine(firstStart());
    
    PlayerStats.myPlayerStats = new GameObject("PlayerStats").AddComponent<PlayerStats>();
  }

  IEnumerator<float> firstStart(){
    yield return Timing.WaitForSeconds(0.05f);
    // The sound plays only when the event path is longer than two characters, so a null or
    // near-empty path is skipped; the same check guards every one-shot below.
    if(FMODManager.instance.EnterZoomEvent != null && FMODManager.instance.EnterZoomEvent.Length > 2)
      FMODUnity.RuntimeManager.PlayOneShotAttached(FMODManager.instance.EnterZoomEvent, Camera.main.gameObject);

    // Loads the saved guest name, falling back to "Guest" when none is stored.
    guestName = SaveManager.GetString("guestname", "Guest");

    FMODManager.instance.PlayMenuMusic();
    mainMenuController.enabled = true;
    yield return 0;

    if(PlayerStats.loggedJolt){
      GameJoltButton.gameObject.SetActive(false);
    }
    // Position and rotation tweens share the 2.5 s OutQuad curve, so they finish together; the 1.8
    // s wait below starts the 1 s menu fade at 1.8 s, so it ends at 2.8 s.
    Get.GetMostParent(Camera.main.transform).DOMove(mainMenuController.DesiredCameraPos.position, 2.5f).SetEase(Ease.OutQuad);
    Get.GetMostParent(Camera.main.transform).DORotate(mainMenuController.DesiredCameraPos.rotation.eulerAngles, 2.5f).SetEase(Ease.OutQuad);
    HandleQualitySettings();
    yield return Timing.WaitForSeconds(1.8f);
    menuControllerCG.DOFade(1, 1);
    GetScores();
    mainMenuController.menuActivate(true);
  }
  public void HandleQualitySettings()
  {
    // Post-processing is turned off at quality levels 0 and 1, and only when the camera manager
    // and its behaviour both exist.
    if(CameraManager.instance != null && CameraManager.instance.ppBehaviour != null && QualitySettings.GetQualityLevel() <= 1)
      CameraManager.instance.ppBehaviour.enabled = false;
  }
  public void SetGuestName(string newname)
  {
    guestName = guestNameInput.text;
    SaveManager.SetString("guestname", newname);
  }
  public void ShowScoreBoards()
  {
    GameJolt.UI.Manager.Instance.ShowLeaderboards();
  }
  public void LogGameJolt()
  {
    // The main menu is disabled and hidden while the sign-in window is open; each callback
    // restores it.
    mainMenuController.active = false;
    mainMenuController.gameObject.SetActive(false);
    GameJolt.UI.Manager.Instance.ShowSignIn(signInSuccess => {
        Debug.Log($"Sign-in {(signInSuccess ? "successful" : "failed or user's dismissed the window")}");
        mainMenuController.active = true;
        // The sign-in button stays visible only when sign-in failed or was dismissed.
        GameJoltButton.gameObject.SetActive(!signInSuccess);
        mainMenuController.gameObject.SetActive(true);
    }, 
    userFetchedSuccess => {
        Debug.Log($"User details fetched {(userFetchedSuccess ? "successfully" : "failed")}");
        mainMenuController.active = true;
        GameJoltButton.gameObject.SetActive(false);
        mainMenuController.gameObject.SetActive(true);
    });
  }
  public void GetScores()
  {
    int gameid = 0;
    int howManyScores = 5;
    int sort = 0;//0 decreasing | 1 increasing 
    // Requests 5 scores; sort is 0, so sort == 1 passes false. Each score becomes a line such as
    // "Name - 120" with the value coloured orange. An empty result leaves the text blank.
    GameJolt.API.Scores.Get(myScores => {
      string output = string.Empty;
      foreach (GameJolt.API.Objects.Score myScore in myScores) {
        output += myScore.PlayerName + " - <color=#DD900A>" + myScore.Value + "</color>" + System.Environment.NewLine;
      }
      Debug.Log(output);
      LeaderboardsUgui.text = output;
      
    }, gameid, howManyScores, sort == 1);
  }
  public void LogOutGameJolt()
  {
      if(GameJolt.API.Manager.Instance.CurrentUser != null)
      {
          GameJolt.API.Manager.Instance.CurrentUser.SignOut();
      }
  }
  public void GoPlay(){
    // Setting Transitioning before the coroutine starts makes any repeat call return here, so a
    // double click cannot start two transitions.
    if(GameManager.instance.gameState == GameState.Transitioning)
      return;
    GameManager.instance.gameState = GameState.Transitioning;
    mainMenuController.active = false;
    Timing.RunCoroutine(DoGoPlay());
  }
  IEnumerator<float> DoGoPlay()
  {
    if(PlayerStats.myPlayerStats != null)
      PlayerStats.myPlayerStats.ResetStats();
    if(FMODManager.instance.BeginGameEvent != null && FMODManager.instance.BeginGameEvent.Length > 2)
      FMODUnity.RuntimeManager.PlayOneShotAttached(FMODManager.instance.BeginGameEvent, Camera.main.gameObject);

    // The camera fly-out and the white fader tint run only when leaving the menu, not when coming
    // from game over. SetColor keeps the fader's current alpha so the tint does not pop.
    if(MenuScene.gameObject.activeInHierarchy)
    {
      CameraManager.instance.cameraManager.DOKill();
      CameraManager.instance.cameraManager.DOMove(CameraPosGoToPlay.transform.position, 1f).SetEase(Ease.OutQuad);
      CameraManager.instance.cameraManager.DORotate(CameraPosGoToPlay.transform.rotation.eulerAngles, 0.8f).SetEase(Ease.OutQuad);
      FaderManager.get.SetColor(Color.white, FaderManager.get.faderImg.color.a);
    }
    
    FMODManager.instance.PlayGameplayMusic();
    FaderManager.Fade(1, 0.5f, true);
    
    // The fade to opaque takes 0.5 s; at 0.46 s the fader starts turning black over 0.3 s, and at
    // 0.58 s the loading display begins, so the swap below happens behind a covered screen.
    yield return Timing.WaitForSeconds(0.46f);
    FaderManager.get.faderImg.DOColor(Color.black, 0.3f);
    yield return Timing.WaitForSeconds(0.12f);
    FaderManager.get.DoLoading(true, 0.75f);
    FaderManager.get.SetLoading(0,10);
    GameplayScene.SetActive(true);
    if(MenuScene.gameObject.activeInHierarchy)
      MenuScene.SetActive(false);
    if(GameoverScene.gameObject.activeInHierarchy)
      GameoverScene.SetActive(false);
    yield return 0;

    // Stops the camera tweens started above before map generation begins.
    CameraManager.instance.cameraManager.DOKill();

    celularAutomata.CreateAndSpawnMap();
    yield return 0;
  }
  public void GoMenu()
  {
    // The lock is checked but not set here, so the menu return does not block other transitions.
    if(GameManager.instance.gameState == GameState.Transitioning)
      return;
    Timing.RunCoroutine(DoGoMenu());
  }
  IEnumerator<float> DoGoMenu()
  {
    mainMenuCharacter.transform.DOKill();
    mainMenuCharacter.transform.DORotate(mainMenuCharacterRotation.eulerAngles, 0.3f);

    FaderManager.Fade(1, 0.5f);
    FMODManager.instance.PlayMenuMusic();

    if(PlayerStats.loggedJolt){
      GameJoltButton.gameObject.SetActive(false);
    }
    if(FMODManager.instance.EnterZoomEvent != null && FMODManager.instance.EnterZoomEvent.Length > 2)
      FMODUnity.RuntimeManager.PlayOneShotAttached(FMODManager.instance.EnterZoomEvent, Camera.main.gameObject);
    
    GetScores();
    
    // Waits out the 0.5 s fade to opaque, so the camera snap and the scene swap below happen off
    // screen.
    yield return Timing.WaitForSeconds(0.5f);

    if(CameraPosToStart != null)
      Get.GetMostParent(Camera.main.transform).position = CameraPosToStart.position;
    yield return 0;
    MenuScene.gameObject.SetActive(true);
    yield return 0;
    // The menu is activated a frame after MenuScene is enabled; the fader then clears over 0.8 s
    // before the gameplay and game-over scenes are turned off.
    mainMenuController.menuActivate(false);

    FaderManager.Fade(0, 0.8f);
    GameplayScene.SetActive(false);
    GameoverScene.SetActive(false);
  }

  public void StartSubmitGuestScore()
  {
    // Pre-fills the name prompt with the saved name and blocks game-over menu input while the
    // prompt is open.
    guestName = SaveManager.GetString("guestname", "Guest");
    guestNameInput.text = guestName;
    GameOverMenuController.active = false;
    WhatNameGuestScore.gameObject.SetActive(true);
  }
  public void SubmitGuestScore()
  {
    GameOverMenuController.active = true;
    WhatNameGuestScore.gameObject.SetActive(false);
    // Sends the guestName field, which SetGuestName updates from the input field.
    PlayerStats.myPlayerStats.SubmitGuestScore(guestName, guestScore);
  }

  public void GoGameOver()
  {
    if(GameManager.instance.gameState == GameState.Transitioning)
      return;
    Timing.RunCoroutine(DoGoGameOver());
  }
  IEnumerator<float> DoGoGameOver()
  {
    // The Transitioning state is set only after this 0.2 s delay, so the guard in GoGameOver does
    // not cover that window.
    yield return Timing.WaitForSeconds(0.2f);
    GameManager.instance.gameState = GameState.Transitioning;
    FMODManager.instance.PlayBadGameOverMusic();
    FaderManager.Fade(1, 0.2f);
    
    if(FMODManager.instance.EnterZoomEvent != null && FMODManager.instance.EnterZoomEvent.Length > 2)
      FMODUnity.RuntimeManager.PlayOneShotAttached(FMODManager.instance.EnterZoomEvent, Camera.main.gameObject);
    yield return Timing.WaitForSeconds(0.2f);


    if(CameraGameOverPosToStart != null)
      Get.GetMostParent(Camera.main.transform).position = CameraGameOverPosToStart.position;
    yield return 0;
    // The game-over scene is enabled before the stats are written into it. The state returns to
    // MenuScreen at the end, which releases the lock.
    GameoverScene.gameObject.SetActive(true);
    if(PlayerStats.myPlayerStats != null)
      PlayerStats.myPlayerStats.OutputToGameOver();
    yield return 0;
    GameOverMenuController.menuActivate(false);
    FaderManager.Fade(0, 0.4f);
    GameManager.instance.gameState = GameState.MenuScreen;
    if(MenuScene.gameObject.activeInHierarchy)
      MenuScene.SetActive(false);
    if(GameplayScene.gameObject.activeInHierarchy)
      GameplayScene.SetActive(false);
  }
  public void GoOptionsMenu()
  {
    Timing.RunCoroutine(DoGoOptionsMenu());
  }
  /// <summary>
  /// Customize and Credits follow the same steps: hide the main menu, wait one frame, turn the
  /// character toward the options pose, then fade the panel in over 0.25 s and let it take input.
  /// </summary>
  public IEnumerator<float> DoGoOptionsMenu(){
    FadeOutMenu();
    yield return 0;
    // Killing the character's running tweens first stops an earlier rotation from fighting the new
    // one.
    mainMenuCharacter.DOKill();
    mainMenuCharacter.transform.DORotate(optionsCharacterRotation.eulerAngles, 0.3f);
    optionsControllerCG.DOFade(1, 0.25f);
    optionsControllerCG.interactable = true;
    optionsControllerCG.blocksRaycasts = true;

    OptionsMenuController.menuActivate(false);
  }
  public void GoCustomizeMenu()
  {
    Timing.RunCoroutine(DoGoCustomizeMenu());
  }
  public IEnumerator<float> DoGoCustomizeMenu(){
    FadeOutMenu();
    yield return 0;
    mainMenuCharacter.DOKill();
    mainMenuCharacter.transform.DORotate(optionsCharacterRotation.eulerAngles, 0.3f);
    CustomizeMenuControllerCG.DOFade(1, 0.25f);
    CustomizeMenuControllerCG.interactable = true;
    CustomizeMenuControllerCG.blocksRaycasts = true;

    CustomizeMenuController.menuActivate(false);
  }
  public void GoCreditsMenu()
  {
    Timing.RunCoroutine(DoGoCreditsMenu());
  }
  public IEnumerator<float> DoGoCreditsMenu(){
    FadeOutMenu();
    yield return 0;
    mainMenuCharacter.DOKill();
    mainMenuCharacter.transform.DORotate(optionsCharacterRotation.eulerAngles, 0.3f);
    creditsControllerCG.DOFade(1, 0.25f);
    creditsControllerCG.interactable = true;
    creditsControllerCG.blocksRaycasts = true;

    CreditsMenuController.menuActivate(false);
  }
  public void FadeOutMenu()
  {
    // The main menu's CanvasGroup stays interactable, so clearing the controller's active flag is
    // what stops its input.
    menuControllerCG.DOFade(0, 0.25f);
    mainMenuController.active = false;
  }
  /// <summary>
  /// Reverses the panel transitions: refreshes scores, turns the character back to the menu pose
  /// and fades the main menu in over 1 s.
  /// </summary>
  public void FadeInMenu()
  {
    GetScores();
    mainMenuCharacter.transform.DORotate(mainMenuCharacterRotation.rotation.eulerAngles, 0.3f);
    menuControllerCG.DOFade(1, 1);
    mainMenuController.menuActivate(false);
  }
  public void TryAgain()
  {
    // Unlike GoPlay, it neither checks nor sets the Transitioning state before starting the play
    // transition.
    Timing.RunCoroutine(DoGoPlay());
  }
  public void QuitToDesktop()
  {
    Application.Quit();
  }
}
