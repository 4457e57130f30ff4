using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages popup dialogs to the user.
/// </summary>
public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Shared by all static show methods. Awake fills it from the inspector field, and each show
    /// method falls back to the instance field while it is still null.
    /// </summary>
    public static CanvasGroup _canvasGroup;
    public CanvasGroup canvasGroup;

    private static resultDelegate _YesCallback;
    private static resultDelegate _NoCallback;

    public CanvasGroup _yesnoPanel;
    public CanvasGroup _errorPanel;
    public CanvasGroup _exceptionPanel;

    public Text _yesnoText;
    public Text _errorText;
    public Text _exceptionText;

    public Button[] yesButtons;
    public Button noButton;

    public bool response;

    public static DialogManager _instance;

    public static bool inDialog;
    public static float lastDialogTime;

    /// <summary>
    /// Callback invoked when the user answers a dialog.
    /// </summary>
    public delegate void resultDelegate();

    /// <summary>
    /// Returns the static instance of the DialogManager.
    /// Will automatically instantiate the DialogManager if one does not already exist.
    /// </summary>
    /// <value>The instance.</value>
    public static DialogManager instance
    {
        get
        {
            if (_instance == null)
            {
                // A manager already in the scene is reused before a new one is built from the
                // prefab that ResourcesManager holds.
                _instance = FindObjectOfType<DialogManager>();

                // Nothing is built while quitting or outside play mode, so a late access at
                // shutdown gets null instead of a new object.
                if (!_instance && !isShuttingDown && Application.isPlaying)
                {
                    GameObject newAM = Instantiate(ResourcesManager.get.dialogManager.gameObject);
                    newAM.name = "DialogManager";
                    _instance = newAM.GetComponent<DialogManager>();
                }

                if (_instance)
                {
                    // The manager persists across scene loads so callbacks and panel state survive
                    // a scene change.
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    private static bool isShuttingDown;
    protected void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            if (canvasGroup != null)
            {
                _canvasGroup = canvasGroup;
            }

            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            // Keeps a single manager when a scene brings its own copy after the first one exists.
            Destroy(gameObject);
        }

        lastDialogTime = Time.time;

        for (int x = 0; x < yesButtons.Length; x++)
        {
            if (yesButtons[x] != null)
            {
                yesButtons[x].onClick.AddListener(YesChosen);
            }
        }

        if (noButton)
        {
            noButton.onClick.AddListener(NoChosen);
        }
    }

    void Update()
    {
        if (inDialog)
        {
        }
    }

    /// <summary>
    /// Show Error Dialog Message
    /// </summary>
    /// <param name="message">Message to be displayed to the user</param>
    /// <param name="funcCallback">Method to call when user clicks 'Ok'</param>
    public static void ShowErrorDialog(string message, resultDelegate funcCallback = null)
    {
        // Resolve branches on this flag, so it starts from the "no" answer for every new dialog.
        instance.response = false;
        // This panel has one answer. Its callback is stored as the yes callback, and any no
        // callback left over is cleared.
        _NoCallback = null;
        _YesCallback = funcCallback;

        // Hiding the other panels first leaves one message visible. This also clears inDialog, so
        // the flag is set again last.
        DismissAllPanels();
        instance._errorText.text = message;
        Get.FadeCanvasGroup(instance._errorPanel, 1, 0.25f);

        if (_canvasGroup == null)
        {
            _canvasGroup = instance.canvasGroup;
        }

        Get.FadeCanvasGroup(_canvasGroup, 1, 0.2f);

        inDialog = true;
    }

    /// <summary>
    /// Show Exception Dialog Message
    /// </summary>
    /// <param name="message">Message to be displayed to the user</param>
    /// <param name="funcCallback">Method to call when user clicks 'Ok'</param>
    public static void ShowExceptionDialog(string message, resultDelegate funcCallback = null)
    {
        instance.response = false;
        _NoCallback = null;
        _YesCallback = funcCallback;

        DismissAllPanels();
        instance._exceptionText.text = message;
        Get.FadeCanvasGroup(instance._exceptionPanel, 1, 0.25f);

        if (_canvasGroup == null)
        {
            _canvasGroup = instance.canvasGroup;
        }

        Get.FadeCanvasGroup(_canvasGroup, 1, 0.2f);

        inDialog = true;
    }

    /// <summary>
    /// Show Yes/No Dialog Message
    /// </summary>
    /// <param name="message">Message to be displayed to the user</param>
    /// <param name="funcYesCallback">Method to call when user clicks 'Yes'</param>
    /// <param name="funcNoCallback">Method to call when user clicks 'No'</param>
    public static void ShowConfirmationDialog(string message, resultDelegate funcYesCallback = null, resultDelegate funcNoCallback = null)
    {
        instance.response = false;
        _NoCallback = funcNoCallback;
        _YesCallback = funcYesCallback;

        DismissAllPanels();
        instance._yesnoText.text = message;
        Get.FadeCanvasGroup(instance._yesnoPanel, 1, 0.25f);

        if (_canvasGroup == null)
        {
            _canvasGroup = instance.canvasGroup;
        }

        Get.FadeCanvasGroup(_canvasGroup, 1, 0.2f);

        inDialog = true;
    }

    /// <summary>
    /// Hide Existing Dialog Panels
    /// </summary>
    static void DismissAllPanels()
    {
        inDialog = false;
        Get.FadeCanvasGroup(instance._yesnoPanel, 0, true);
        Get.FadeCanvasGroup(instance._errorPanel, 0, true);
        Get.FadeCanvasGroup(instance._exceptionPanel, 0, true);
    }

    /// <summary>
    /// Process No Answer Records
    /// </summary>
    public void NoChosen()
    {
        response = false;
        Resolve();
    }

    /// <summary>
    /// Process Yes Answer Records
    /// </summary>
    public void YesChosen()
    {
        response = true;
        Resolve();
    }

    /// <summary>
    /// Runs the callback for the given answer and hides the dialog.
    /// </summary>
    static void Resolve()
    {
        inDialog = false;
        // Each callback is cleared before it runs, so a repeated click does not call it twice and a
        // dialog that the callback shows keeps its own callbacks.
        if (instance.response)
        {
            if (_YesCallback != null)
            {
                resultDelegate callback = _YesCallback;
                _YesCallback = null;
                callback();
            }
        }
        else
        {
            if (_NoCallback != null)
            {
                resultDelegate callback = _NoCallback;
                _NoCallback = null;
                callback();
            }
        }

        // Only the shared group is faded out here, unless a callback showed another dialog. The
        // panels stay until the next show hides them.
        if (!inDialog)
        {
            Get.FadeCanvasGroup(_canvasGroup, 0, true);
        }
        lastDialogTime = Time.time;
    }
}
