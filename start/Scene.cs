using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes in code, as a Unity scene would hold them: the objects and prefabs that the
/// game's scripts read, each with only the components and inspector values that they use. Each root
/// is built inactive and switched on at the end, in order, as a scene load wakes its objects; the
/// prefabs stay under an inactive holder, so only their copies wake.
/// </summary>
public static partial class Scene
{
    static readonly List<GameObject> roots = new List<GameObject>();
    static GameObject prefabs;

    public static void BuildGame()
    {
        roots.Clear();
        prefabs = Root("Prefabs");
        Camera camera = CameraRig();
        ResourcesManager resources = Root("ResourcesManager").AddComponent<ResourcesManager>();
        resources.Languages = new[] { Resources.Load<TextAsset>("Languages/0_English"), Resources.Load<TextAsset>("Languages/1_Espanol") };
        resources.FaderManager = Fader();
        Root("LocalizationManager").AddComponent<LocalizationManager>();
        Sounds(Root("FMODManager").AddComponent<FMODManager>());
        Root("CustomTimeManager").AddComponent<CustomTimeManager>();
        GameManager game = Root("GameManager").AddComponent<GameManager>();
        MainCanvas canvas = Root("MainCanvas").AddComponent<MainCanvas>();
        canvas.gameplayCanvas = Child("GameplayCanvas", canvas.gameObject).AddComponent<CanvasGroup>();
        canvas.gameplayCanvas.alpha = 0;
        Menus(Root("MenuManager").AddComponent<MenuManager>(), camera);
        foreach (GameObject root in roots) if (root != prefabs) root.SetActive(true);
    }

    public static void BuildEditor()
    {
        roots.Clear();
        CameraRig();
        foreach (GameObject root in roots) root.SetActive(true);
    }

    static GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        roots.Add(root);
        return root;
    }

    static GameObject Child(string name, GameObject parent, Vector3 position = default(Vector3))
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = position;
        return child;
    }

    static Transform Place(string name, GameObject parent, Vector3 position, Vector3 euler)
    {
        Transform place = Child(name, parent, position).transform;
        place.rotation = Quaternion.Euler(euler);
        return place;
    }

    /// <summary>
    /// A label whose {KEY}s are translated.
    /// </summary>
    static TextMeshProUGUI Label(string name, GameObject parent, string text, Vector3 position = default(Vector3))
    {
        GameObject label = Child(name, parent, position);
        TextMeshProUGUI pro = label.AddComponent<TextMeshProUGUI>();
        pro.text = text;
        label.AddComponent<LocalizationUpdateText>();
        return pro;
    }

    static Camera CameraRig()
    {
        GameObject rig = Root("CameraRig");
        CameraManager manager = rig.AddComponent<CameraManager>();
        GameObject camera = Child("Main Camera", rig);
        camera.tag = "MainCamera";
        manager.cameraManager = rig.transform;
        manager.shakeTransform = camera.transform;
        return camera.AddComponent<Camera>();
    }

    static void Sounds(FMODManager sounds)
    {
        sounds.MenuMusicEvent = "event:/Music/Menu";
        sounds.GameplayMusicEvent = "event:/Music/Gameplay";
        sounds.GameOverMusicEvent = "event:/Music/GameOver";
        sounds.EnterZoomEvent = "event:/UI/EnterZoom";
        sounds.BeginGameEvent = "event:/UI/BeginGame";
        sounds.HoverEvent = "event:/UI/Hover";
        sounds.ClickEvent = "event:/UI/Click";
        sounds.NextLevelEvent = "event:/Level/Next";
        sounds.AltarCaptureEvent = "event:/Altar/Capture";
        sounds.AltarCompleteEvent = "event:/Altar/Complete";
    }

    /// <summary>
    /// The fader prefab: a full-screen image and the loading bar.
    /// </summary>
    static GameObject Fader()
    {
        GameObject fader = Child("FaderManager", prefabs);
        FaderManager manager = fader.AddComponent<FaderManager>();
        manager.faderImg = Child("Fader", fader).AddComponent<Image>();
        manager.faderImg.color = new Color(0, 0, 0, 0);
        GameObject loading = Child("Loading", fader);
        manager.loadingCG = loading.AddComponent<CanvasGroup>();
        manager.loadingCG.alpha = 0;
        manager.LoadingBG = Child("LoadingBG", loading).AddComponent<Image>();
        manager.LoadingBar = Child("LoadingBar", loading).AddComponent<Image>();
        manager.LoadingText = Label("LoadingText", loading, "{LOADING}");
        return fader;
    }

    static void Menus(MenuManager menus, Camera camera)
    {
        GameObject root = menus.gameObject;
        menus.MenuScene = Child("MenuScene", root);
        menus.GameplayScene = Child("GameplayScene", root);
        menus.GameplayScene.SetActive(false);
        menus.GameoverScene = Child("GameoverScene", root);
        menus.GameoverScene.SetActive(false);

        menus.CameraPosToStart = Place("CameraPosToStart", root, new Vector3(0, 12, -30), new Vector3(20, 0, 0));
        menus.CameraPosGoToPlay = Place("CameraPosGoToPlay", root, new Vector3(0, 3, -2), new Vector3(30, 0, 0));
        menus.CameraPosToOptions = Place("CameraPosToOptions", root, new Vector3(3, 4, -8), new Vector3(15, -20, 0));
        menus.CameraGameOverPosToStart = Place("CameraGameOverPosToStart", root, new Vector3(0, 60, -30), new Vector3(40, 0, 0));
        menus.mainMenuCharacter = Child("MenuCharacter", menus.MenuScene).transform;
        menus.mainMenuCharacterRotation = Place("MenuCharacterRotation", root, Vector3.zero, new Vector3(0, 180, 0));
        menus.optionsCharacterRotation = Place("OptionsCharacterRotation", root, Vector3.zero, new Vector3(0, 140, 0));
        menus.MacLight = Child("MacLight", menus.MenuScene).AddComponent<Light>();
        menus.MacLight.enabled = false;

        GameObject canvas = Child("MenuCanvas", menus.MenuScene);
        MenuController main = menus.mainMenuController = Menu("MainMenu", canvas, Place("MainMenuCameraPos", root, new Vector3(0, 4, -9), new Vector3(15, 0, 0)), null);
        Button(main, "PlayButton", "{PLAY}", menus.GoPlay);
        Button(main, "OptionsButton", "{OPTIONS}", menus.GoOptionsMenu);
        Button(main, "CustomizeButton", "{CUSTOMIZE}", menus.GoCustomizeMenu);
        Button(main, "CreditsButton", "{CREDITS}", menus.GoCreditsMenu);
        Button(main, "LeaderboardsButton", "{LEADERBOARDS}", menus.ShowScoreBoards);
        menus.GameJoltButton = Button(main, "GameJoltButton", "{GAMEJOLT}", menus.LogGameJolt).gameObject;
        Button(main, "QuitButton", "{QUIT}", menus.QuitToDesktop);
        menus.LeaderboardsUgui = Child("Leaderboards", main.gameObject).AddComponent<TextMeshProUGUI>();

        menus.OptionsMenuController = Panel("OptionsMenu", canvas, menus, menus.CameraPosToOptions);
        menus.CustomizeMenuController = Panel("CustomizeMenu", canvas, menus, menus.CameraPosToOptions);
        menus.CreditsMenuController = Panel("CreditsMenu", canvas, menus, menus.CameraPosToOptions);
        Label("CreditsText", menus.CreditsMenuController.gameObject, "{CREDITSTEXT}");
    }

    static MenuController Menu(string name, GameObject parent, Transform cameraPosition, MenuController parentMenu)
    {
        GameObject menu = Child(name, parent);
        CanvasGroup group = menu.AddComponent<CanvasGroup>();
        MenuController controller = menu.AddComponent<MenuController>();
        controller.DesiredCameraPos = cameraPosition;
        controller.parentMenu = parentMenu;
        controller.unselectedColor = Color.white;
        controller.selectedColor = new Color(1f, 0.72f, 0.29f, 1f);
        if (parentMenu != null)
        {
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
        }
        return controller;
    }

    /// <summary>
    /// A sub-panel of the main menu, whose Back button fades it out and the main menu back in.
    /// </summary>
    static MenuController Panel(string name, GameObject parent, MenuManager menus, Transform cameraPosition)
    {
        MenuController panel = Menu(name, parent, cameraPosition, menus.mainMenuController);
        CanvasGroup group = panel.GetComponent<CanvasGroup>();
        panel.BackButton = Button(panel, name + "BackButton", "{BACK}", () =>
        {
            Get.FadeCanvasGroup(group, 0, 0.25f);
            panel.Deactivate();
            menus.FadeInMenu();
        });
        return panel;
    }

    static MenuButton Button(MenuController menu, string name, string text, UnityAction onClick)
    {
        GameObject button = Child(name, menu.gameObject, new Vector3(0, -60 * menu.buttons.Count, 0));
        button.AddComponent<TextMeshProUGUI>().text = text;
        button.AddComponent<LocalizationUpdateText>();
        MenuButton menuButton = button.AddComponent<MenuButton>();
        menuButton.onClick.AddListener(onClick);
        menu.buttons.Add(menuButton);
        return menuButton;
    }
}
