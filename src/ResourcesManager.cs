using UnityEngine;

/// <summary>
/// The scene's holder of prefabs and assets that scripts create at run time: managers, menus, the
/// player, materials, sprites and the language files.
/// </summary>
public class ResourcesManager : MonoBehaviour
{
    static ResourcesManager _instance;

    /// <summary>
    /// Set on quit, so no getter builds a new object while the game tears down.
    /// </summary>
    public static bool isShuttingDown = false;

    public GameObject FaderManager;
    public DialogManager dialogManager;
    public GameManager gameManager;
    public MenuController pauseMenu;
    public PlayerController playerPrefab;
    public Material PlayerMaterial;
    public Material PlayerMaterialMac;
    public Sprite reticleSprite;
    public TextAsset[] Languages = new TextAsset[0];
    public int currentStep;
    public int maxStepsCelularAutomata = 10;

    public static ResourcesManager get
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<ResourcesManager>();
            return _instance;
        }
    }

    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }
}
