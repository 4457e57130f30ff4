/*
 * Drives one navigable menu screen. A list of MenuButton entries is stepped through with Rewired
 * axes or Up/Down buttons from any player, confirmed with Dash, Attack or Start, and left with
 * Back. Back either clicks a designated back button or hands control to a parent menu.
 * menuActivate and Deactivate flip the active flag that gates all input in Update and raise the
 * serialized events. moveSelector, given a button, updates currentSelected and currentMenuIndex
 * from that button's index, so selection from any source shares one index. Activation can also
 * tween the camera rig to a per-menu pose.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using DG.Tweening;
using EasyEditor;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public partial class MenuController : MonoBehaviour 
{
    /// <summary>
    /// Invoked by every menuActivate call, before any camera move or default selection.
    /// </summary>
    [SerializeField]
    ButtonClickedEvent m_OnMenuActivated = new ButtonClickedEvent();

    /// <summary>
    /// Invoked by Deactivate; BackToMainMenu clears active without raising it.
    /// </summary>
    [SerializeField]
    ButtonClickedEvent m_OnMenuDeactivated = new ButtonClickedEvent();

    public ButtonClickedEvent onMenuActivated
    {
        get { return m_OnMenuActivated; }
        set { m_OnMenuActivated = value; }
    }

    public ButtonClickedEvent onMenuDeactivated
    {
        get { return m_OnMenuDeactivated; }
        set { m_OnMenuDeactivated = value; }
    }
    
    /// <summary>
    /// List order defines navigation: Awake writes each entry's position into its buttonIndex, Up
    /// moves toward lower indices and Down toward higher ones. Null entries may remain and are
    /// skipped.
    /// </summary>
    public List<MenuButton> buttons = new List<MenuButton>();

    [BeginHorizontal]
    public Transform selector;

    /// <summary>
    /// Added to the selected button's y when Update places the selector; the selector's x and z are
    /// carried over unchanged.
    /// </summary>
    [EndHorizontal]
    public float selectorYOffset;
    
    [HideInInspector]
    public MenuButton currentSelected;

    [HideInInspector]
    public MenuButton mouseCurrentSelected;

    /// <summary>
    /// Index into buttons of the entry that confirm inputs click; moveSelector keeps it in step
    /// with currentSelected.
    /// </summary>
    public int currentMenuIndex = 0;

    public bool vertical = true;

    [BeginHorizontal]
    public Color unselectedColor;

    [EndHorizontal]
    public Color selectedColor;

    /// <summary>
    /// Real-time stamp of the last Up/Down step. Update allows another step only 0.2 s later, so a
    /// held stick repeats about five times a second.
    /// </summary>
    [HideInInspector]
    public float lastTimeMovedMenu;

    public MenuController parentMenu;

    public Transform DesiredCameraPos;

    [BeginHorizontal]
    public bool hideOnUnactive;

    [EndHorizontal]
    public bool hideImmediate;

    [BeginHorizontal]
    public bool active;

    [EndHorizontal]
    public bool resetCameraOnStart;

    /// <summary>
    /// Cleared by the first menuActivate. With resetButtonOnActivate false, only that first call
    /// selects button 0, and later calls keep the prior selection.
    /// </summary>
    private bool firstActivation = true;
    public bool allowSetCameraPosition = false;

    public bool resetButtonOnActivate = true;

    [HideInInspector]
    public Vector3 selectorDesiredPos;

    private float timeSinceActivation;
    [HideInInspector]
    public float lastMouseCheck;
    [HideInInspector]
    public Vector3 lastMousePos;
    public bool mouseActive;
    [HideInInspector]
    public bool cameraMovementEnded;

    /// <summary>
    /// Returns the realtimeSinceStartup value recorded at the last activation or enable: a point in
    /// time, not an elapsed duration.
    /// </summary>
    public float timeOfActivation
    {
        get
        {
            return timeSinceActivation;
        }
    }

    public bool hideOnStartGame = false;
    
    /// <summary>
    /// Gives every non-null button its controller and list index, and starts mouse tracking from
    /// the current pointer position and time.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i] == null)
                continue;

            buttons[i].menuCtrl = this;
            buttons[i].buttonIndex = i;
            buttons[i].goUnselectedColor();
        }
        lastMouseCheck = Time.realtimeSinceStartup;
        lastMousePos = Input.mousePosition;

    }

    /// <summary>
    /// Re-enabling restarts the 0.5 s confirm lockout in Update and marks camera movement as
    /// finished.
    /// </summary>
    protected virtual void OnEnable()
    {
        SetTimeSinceActivation();
        cameraMovementEnded = true;
        lastTimeMoved = Time.realtimeSinceStartup;
    }

    public void SetTimeSinceActivation()
    {
        timeSinceActivation = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Shows the object and stamps every non-null button's lastTimeButtonClicked with the current
    /// real time. It then marks the menu active, restarts the confirm lockout and raises
    /// onMenuActivated. Finally it optionally moves the camera and selects button 0 when
    /// resetButtonOnActivate is set.
    /// </summary>
    public virtual void menuActivate(bool skipCameraMovement = false)
    {

        if(gameObject.activeInHierarchy == false)
        {
            gameObject.SetActive(true);
        }

        if (firstActivation)
        {
            if (resetButtonOnActivate == false && buttons.Count > 0)
            {
                buttons[0].buttonSelected();
            }
            firstActivation = false;
        }

        for(int i = 0; i < buttons.Count; i++)
        {
            if(buttons[i] != null)
                buttons[i].lastTimeButtonClicked = Time.realtimeSinceStartup;
        }
        active = true;
        timeSinceActivation = Time.realtimeSinceStartup;
        m_OnMenuActivated.Invoke();

        // Requires a main camera, a DesiredCameraPos and skipCameraMovement false. Back navigation
        // in Update passes false, so returning to a parent also moves the camera.
        if (Camera.main != null && !skipCameraMovement && DesiredCameraPos)
        {
            CameraToDesiredPos();
        }

        if (resetButtonOnActivate && buttons.Count > 0 && buttons[0] != null)
        {
            buttons[0].buttonSelected();
        }
    }

    /// <summary>
    /// Climbs at most three levels above the main camera, stopping early at a root. With camera
    /// under Pivot under Rig under World it returns World; with camera under Pivot only it returns
    /// Pivot.
    /// </summary>
    private static Transform GetCameraParent()
    {
        Transform target = Camera.main.transform;

        if (Camera.main.transform.parent)
            target = Camera.main.transform.parent;

        if (target.transform.parent)
            target = target.transform.parent;

        if (target.transform.parent)
            target = target.transform.parent;

        return target;
    }

    public void CameraToDesiredPos()
    {
        Transform target = GetCameraParent();
        
        // Only trips longer than 8 units clear cameraMovementEnded; a shorter move leaves the flag
        // as it was.
        if (Get.DistanceTo(DesiredCameraPos, target.position) > 8f)
        {
            cameraMovementEnded = false;
        }
        // Stops any running tweens on the rig, so a new activation mid-move does not fight the
        // previous one.
        target.DOKill();
        // Both tweens last 1 s with OutExpo easing, run in LateUpdate and ignore Time.timeScale,
        // so the camera still moves while the game is paused. Only the move tween reports
        // completion.
        target.DOMove(DesiredCameraPos.position, 1f, false).SetEase(Ease.OutExpo).SetUpdate(UpdateType.Late, true).OnComplete(FinishedCameraToDesiredPos);
        target.DORotate(DesiredCameraPos.rotation.eulerAngles, 1f, RotateMode.Fast).SetEase(Ease.OutExpo).SetUpdate(UpdateType.Late, true);

        // Zeroes the camera's own rotation, so the view direction comes entirely from the tweened
        // ancestor.
        Camera.main.transform.localRotation = Quaternion.identity;
    }

    void FinishedCameraToDesiredPos()
    {
        cameraMovementEnded = true;
    }

    void Start()
    {
        Input.multiTouchEnabled = true;

        lastTimeMovedMenu = Time.realtimeSinceStartup;

        SoundManager.Init();

        // Places only the camera's direct parent, one level up, whereas GetCameraParent may climb
        // three.
        if (resetCameraOnStart)
        {
            Transform target = Camera.main.transform;

            if (Camera.main.transform.parent)
                target = Camera.main.transform.parent;

            target.position = new Vector3(0f, 5.34f, -14.45f);
            target.transform.rotation = Quaternion.Euler(-45.6f, 0f, 0f);

        }

        // A menu marked active activates itself. Otherwise it only preselects button 0 and stays
        // inactive, so Update ignores input until menuActivate is called.
        if (active)
        {
            if (resetCameraOnStart)
            {
                FaderManager.FadeInstant(1);
                FaderManager.Fade(0, 1);
            }
            menuActivate();
        }
        else if (buttons.Count > 0 && buttons[0] != null)
        {
            buttons[0].buttonSelected();
        }

        if (hideOnStartGame)
        {
            // HideOnStartDelayed checks the flag again, so clearing hideOnStartGame within the
            // 0.05 s delay keeps the menu visible.
            Invoke("HideOnStartDelayed", .05f);
        }
        
    }
    public void HideOnStartDelayed()
    {
        if (hideOnStartGame)
        {
            gameObject.SetActive(false);
        }
    }

    void Update () 
    {
        if (active == false)
            return;

        if(mouseActive != Cursor.visible)
        {
            mouseActive = Cursor.visible;
        }

        // The selector eases toward the selected button's y plus selectorYOffset. With a DeltaTime
        // of 0.016 the factor is 0.112, so it closes about 11% of the remaining gap each frame.
        if (selector && currentSelected)
        {
            Vector3 selectorPos = selector.transform.position;
            Vector3 selectedPos = currentSelected.transform.position;
            selectorPos.y = selectedPos.y + selectorYOffset;
            selectorDesiredPos = selectorPos;
            selector.transform.position = Vector3.Lerp(selector.transform.position, selectorDesiredPos, CustomTimeManager.Instance.DeltaTime * 7);

        }

        float axis;
        if (vertical)
            axis = GetAxisVerticalAllPlayers();
        else
            axis = GetAxisHorizontalAllPlayers();

        // A stick pushed past 0.85 either way counts like the matching button. Example with four
        // buttons at index 0 and button 3 inactive: Up tries 3, rejects it, then lands on 2.
        if (lastTimeMovedMenu + 0.2f < Time.realtimeSinceStartup)
        {
            if (axis > 0.85f || GetButtonDownAllPlayers("UpButton"))
            {
                bool newButtonFound = false;
                // Skips missing, inactive or unusable buttons with wraparound, trying each button
                // once; with none usable the selection stays.
                for (int tries = 0; !newButtonFound && tries < buttons.Count; tries++)
                {
                    currentMenuIndex--;
                    if(currentMenuIndex < 0)
                    {
                        currentMenuIndex = buttons.Count - 1;
                    }
                    if(buttons[currentMenuIndex] != null && buttons[currentMenuIndex].gameObject.activeInHierarchy && buttons[currentMenuIndex].canBeUsed)
                    {
                        newButtonFound = true;
                    }
                }
                
                if (newButtonFound)
                {
                    buttons[currentMenuIndex].buttonSelected();
                }
                // Reset even when no usable button was found, so a held stick still waits 0.2 s
                // before the next try.
                lastTimeMovedMenu = Time.realtimeSinceStartup;
            }

            if (axis < -0.85f || GetButtonDownAllPlayers("DownButton"))
            {
                bool newButtonFound = false;
                for (int tries = 0; !newButtonFound && tries < buttons.Count; tries++)
                {
                    currentMenuIndex++;
                    if (currentMenuIndex >= buttons.Count)
                    {
                        currentMenuIndex = 0;
                    }
                    if(buttons[currentMenuIndex] != null && buttons[currentMenuIndex].gameObject.activeInHierarchy && buttons[currentMenuIndex].canBeUsed)
                    {
                        newButtonFound = true;
                    }
                }
                if (newButtonFound)
                {
                    buttons[currentMenuIndex].buttonSelected();
                }
                lastTimeMovedMenu = Time.realtimeSinceStartup;
            }
        }

        // Confirm inputs are ignored for 0.5 s after activation or enable, timed independent of
        // pause. Start confirms only while the game is not paused.
        if(Get.PauseIndependentIntervalElapsedSince(timeSinceActivation,0.5f))
        {
            if (GetButtonDownAllPlayers("Dash") || GetButtonDownAllPlayers("Attack") || ((GetButtonDownAllPlayers("Start") && GameManager.instance.gameState != GameState.Paused)))
            {
                if (currentMenuIndex < buttons.Count)
                {
                    buttons[currentMenuIndex].buttonClicked();
                }
                
            }
        }

        // With a parent menu, a set BackButton takes over entirely. Otherwise the parent is
        // activated first and receives lastMouseCheck and lastMousePos, and then this menu
        // deactivates.
        if (parentMenu)
        {
            if(GetButtonDownAllPlayers("Back"))
            {
                
                if (BackButton != null)
                {
                    BackButton.buttonClicked();

                }
                else
                {
                    parentMenu.menuActivate(false);
                    parentMenu.lastMouseCheck = lastMouseCheck;
                    parentMenu.lastMousePos = lastMousePos;
                    
                    Deactivate();
                }
            }
        }
        else
        {
            // At the top level a single Back press can both click BackButton and unpause a paused
            // game.
            if (GetButtonDownAllPlayers("Back"))
            {
                if (BackButton != null)
                {
                    BackButton.buttonClicked();
                }
                if(GameManager.instance.gameState == GameState.Paused)
                {
                    GameManager.instance.Unpause();
                }
            }
        }
        

    }

    /// <summary>
    /// With hideOnUnactive, hideObject runs after 0.2 s, or with no delay when hideImmediate is
    /// set.
    /// </summary>
    public void Deactivate()
    {
        active = false;
        m_OnMenuDeactivated.Invoke();
        if (hideOnUnactive)
        {
            Invoke("hideObject", !hideImmediate ? 0.2f : 0f);
        }
    }

    public void hideObject()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing without a parentMenu. Unlike Deactivate, it raises no event and hides after 0.3
    /// s regardless of hideImmediate.
    /// </summary>
    public void BackToMainMenu()
    {
        if (parentMenu)
        {
            active = false;
            parentMenu.menuActivate();
            if (hideOnUnactive)
            {
                Invoke("hideObject", 0.3f);
            }
        }
    }


    /// <summary>
    /// Returns without change while IFTyping() is true. Otherwise it unselects the previous button,
    /// adopts btn and its buttonIndex, and recolours every button as unselected.
    /// </summary>
    public void moveSelector(MenuButton btn)
    {
        if(IFTyping())
        {
            return;
        }

        if (currentSelected && currentSelected != btn)
        {
            currentSelected.buttonUnselected();
        }
        currentSelected = btn;
        currentMenuIndex = btn.buttonIndex;

        for(int i = 0; i < buttons.Count; i++)
        {
            // Resets every entry to the unselected colour. The selected button is expected to set
            // its own colour after this. An entry left null in buttons is skipped, as in Awake.
            if (buttons[i] != null)
                buttons[i].goUnselectedColor();
        }


        if (!selector)
            return;

        // Sets only the selector's target y, without selectorYOffset; while the menu is active,
        // Update overwrites this target with the offset on its next frame.
        Vector3 desPos = selector.transform.position;
        desPos.y = btn.transform.position.y;
        selectorDesiredPos = desPos;
        
    }


    public MenuButton BackButton;

    public UnityEngine.UI.InputField checkIF;
    public UnityEngine.UI.InputField[] inputFields;
    public TMPro.TMP_InputField[] inputFieldTMPs;

    public int lastInputID;
    public float lastTimeMoved;
    /// <summary>
    /// Polls players in Rewired order and stops at the first press, so when several players press
    /// in one frame only the lowest-numbered one is recorded. Returns false while Rewired has no
    /// players.
    /// </summary>
    public bool GetButtonDownAllPlayers(string name)
    {
        if (ReInput.players == null)
            return false;
        for (int i = 0; i < ReInput.players.Players.Count; i++)
        {
            if (ReInput.players.Players[i].GetButtonDown(name))
            {
                lastInputID = i;

                lastTimeMoved = Time.realtimeSinceStartup;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first nonzero Vertical axis across players. Example: player 0 at 0 and player 1
    /// at 0.9 gives 0.9 with lastInputID 1; all idle gives 0 and leaves both tracking fields
    /// untouched.
    /// </summary>
    float GetAxisVerticalAllPlayers()
    {
        if (ReInput.players == null)
            return 0;
        for (int i = 0; i < ReInput.players.Players.Count; i++)
        {
            float axis = ReInput.players.Players[i].GetAxis("Vertical");
            if (axis > 0 || axis < 0)
            {
                lastInputID = i;
                lastTimeMoved = Time.realtimeSinceStartup;
                return axis;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Same search as the vertical version, on the Horizontal axis.
    /// </summary>
    float GetAxisHorizontalAllPlayers()
    {
        if (ReInput.players == null)
            return 0;
        for (int i = 0; i < ReInput.players.Players.Count; i++)
        {
            float axis = ReInput.players.Players[i].GetAxis("Horizontal");
            if (axis > 0 || axis < 0)
            {
                lastInputID = i;
                lastTimeMoved = Time.realtimeSinceStartup;
                return axis;
            }
        }
        return 0f;
    }
}
