/*
 * BuildGame and BuildEditor each clear the root list, create their top objects through Root, wire
 * components together by assigning their fields directly, and at the end activate every root
 * except the prefab holder, in creation order. Objects that must exist but start hidden get a
 * CanvasGroup alpha of 0 or an inactive GameObject. Tiles and actors are parented under the
 * Prefabs holder and filled with component values. The layer constants supply both the tile layers
 * and the wall masks used by movement and projectiles.
 */
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// The roots in creation order, which is also the order in which they are activated and so
    /// wake.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// The inactive holder for prefabs. It is skipped when roots are activated.
    /// </summary>
    static GameObject prefabs;

    public static void BuildGame()
    {
        roots.Clear();
        // This is created first so that every builder below can parent its prefabs under it.
        prefabs = Root("Prefabs");
        CameraRig();
        ResourcesManager resources = Root("ResourcesManager").AddComponent<ResourcesManager>();
        resources.Languages = new[] { Resources.Load<TextAsset>("Languages/0_English"), Resources.Load<TextAsset>("Languages/1_Espanol") };
        resources.FaderManager = Fader();
        resources.dialogManager = Dialogs();
        resources.pauseMenu = PauseMenu();
        Root("LocalizationManager").AddComponent<LocalizationManager>();
        Sounds(Root("FMODManager").AddComponent<FMODManager>());
        Root("CustomTimeManager").AddComponent<CustomTimeManager>();
        GameManager game = Root("GameManager").AddComponent<GameManager>();
        MainCanvas canvas = Root("MainCanvas").AddComponent<MainCanvas>();
        // The gameplay canvas starts fully transparent, so Screen reports none of its labels until
        // something raises the alpha.
        canvas.gameplayCanvas = Child("GameplayCanvas", canvas.gameObject).AddComponent<CanvasGroup>();
        canvas.gameplayCanvas.alpha = 0;
        MenuManager menus = Root("MenuManager").AddComponent<MenuManager>();
        Menus(menus);
        Level(menus, game, resources);
        // Enemies must run before the next line, which copies the enemy list that Enemies gives
        // the style's spawner tile.
        Enemies(menus.roomTileSystems.style);
        // The altar tile's spawner shares the same enemy array as the enemy spawner tile.
        menus.roomTileSystems.style.AltarTile.GetComponent<EnemySpawner>().enemies = menus.roomTileSystems.style.EnemySpawner.GetComponent<EnemySpawner>().enemies;
        Root("OffScreenIndicator").AddComponent<Greyman.OffScreenIndicator>();
        OptionsAndCustomize(menus, resources);
        // Activation happens last and root by root, so every field is set before any component
        // wakes.
        foreach (GameObject root in roots) if (root != prefabs) root.SetActive(true);
    }

    public static void BuildEditor()
    {
        roots.Clear();
        CameraRig();
        EditorScene();
        // The editor scene activates its roots the same way, after the camera rig and the editor
        // objects exist.
        foreach (GameObject root in roots) if (root != prefabs) root.SetActive(true);
    }

    // Filled by the scene's other parts: the enemies, the options and customize panels, the editor.
    static partial void Enemies(RoomStyle style);
    static partial void OptionsAndCustomize(MenuManager menus, ResourcesManager resources);
    static partial void EditorScene();

    static GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        // Because the root starts inactive, components added to it or its children do not wake
        // until the final activation.
        root.SetActive(false);
        roots.Add(root);
        return root;
    }

    static GameObject Child(string name, GameObject parent, Vector3 position = default(Vector3))
    {
        GameObject child = new GameObject(name);
        // worldPositionStays is false, so the position given below is relative to the parent.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = position;
        return child;
    }

    static Transform Place(string name, GameObject parent, Vector3 position, Vector3 euler)
    {
        Transform place = Child(name, parent, position).transform;
        // The rotation is set in world space. The parents used for places are roots left at the
        // origin and unrotated.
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
        // LocalizationUpdateText reads the label's text in Awake, so the {KEY} text must be set
        // before the object is activated.
        label.AddComponent<LocalizationUpdateText>();
        return pro;
    }

    static Camera CameraRig()
    {
        GameObject rig = Root("CameraRig");
        CameraManager manager = rig.AddComponent<CameraManager>();
        GameObject camera = Child("Main Camera", rig);
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        // CameraManager moves the rig, and the shake target is the child camera.
        manager.cameraManager = rig.transform;
        manager.shakeTransform = camera.transform;
        return camera.AddComponent<Camera>();
    }

    static void Sounds(FMODManager sounds)
    {
        // These event paths are the strings FMODManager hands to the runtime.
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
        // Transparent black, so the fader starts invisible.
        manager.faderImg.color = new Color(0, 0, 0, 0);
        GameObject loading = Child("Loading", fader);
        manager.loadingCG = loading.AddComponent<CanvasGroup>();
        // The loading group starts hidden.
        manager.loadingCG.alpha = 0;
        manager.LoadingBG = Child("LoadingBG", loading).AddComponent<Image>();
        manager.LoadingBar = Child("LoadingBar", loading).AddComponent<Image>();
        manager.LoadingText = Label("LoadingText", loading, "{LOADING}");
        return fader;
    }

    /// <summary>
    /// The dialog prefab: a yes/no panel, an error panel and an exception panel, each with its text
    /// and its OK or yes button, and the no button.
    /// </summary>
    static DialogManager Dialogs()
    {
        GameObject dialogs = Child("DialogManager", prefabs);
        DialogManager manager = dialogs.AddComponent<DialogManager>();
        manager.canvasGroup = dialogs.AddComponent<CanvasGroup>();
        manager.canvasGroup.alpha = 0;
        // Each panel's text is written through the out argument straight into the manager's field.
        manager._yesnoPanel = DialogPanel("YesNoPanel", dialogs, out manager._yesnoText);
        manager._errorPanel = DialogPanel("ErrorPanel", dialogs, out manager._errorText);
        manager._exceptionPanel = DialogPanel("ExceptionPanel", dialogs, out manager._exceptionText);
        // Each yes button is named after its panel: "YesNoPanel" becomes "YesNoYesButton", then
        // "ErrorYesButton" and "ExceptionYesButton". The array follows the panel order.
        manager.yesButtons = new[] { manager._yesnoPanel, manager._errorPanel, manager._exceptionPanel }.Select(panel => Child(panel.name.Replace("Panel", "YesButton"), panel.gameObject).AddComponent<Button>()).ToArray();
        // Only the yes/no panel has a no button.
        manager.noButton = Child("NoButton", manager._yesnoPanel.gameObject).AddComponent<Button>();
        return manager;
    }

    static CanvasGroup DialogPanel(string name, GameObject parent, out Text text)
    {
        GameObject panel = Child(name, parent);
        text = Child(name + "Text", panel).AddComponent<Text>();
        CanvasGroup group = panel.AddComponent<CanvasGroup>();
        group.alpha = 0;
        return group;
    }

    static void Menus(MenuManager menus)
    {
        GameObject root = menus.gameObject;
        menus.MenuScene = Child("MenuScene", root);
        menus.GameplayScene = Child("GameplayScene", root);
        // Only the menu scene starts active; gameplay and game over are switched on later.
        menus.GameplayScene.SetActive(false);
        menus.GameoverScene = Child("GameoverScene", root);
        menus.GameoverScene.SetActive(false);

        // Each place is a fixed camera pose, given as a local position and Euler angles in
        // degrees.
        menus.CameraPosToStart = Place("CameraPosToStart", root, new Vector3(0, 12, -30), new Vector3(20, 0, 0));
        menus.CameraPosGoToPlay = Place("CameraPosGoToPlay", root, new Vector3(0, 3, -2), new Vector3(30, 0, 0));
        menus.CameraPosToOptions = Place("CameraPosToOptions", root, new Vector3(3, 4, -8), new Vector3(15, -20, 0));
        menus.CameraGameOverPosToStart = Place("CameraGameOverPosToStart", root, new Vector3(0, 60, -30), new Vector3(40, 0, 0));
        menus.mainMenuCharacter = Child("MenuCharacter", menus.MenuScene).transform;
        menus.mainMenuCharacterRotation = Place("MenuCharacterRotation", root, Vector3.zero, new Vector3(0, 180, 0));
        menus.optionsCharacterRotation = Place("OptionsCharacterRotation", root, Vector3.zero, new Vector3(0, 140, 0));
        GameObject environment = Child("MenuEnvironment", menus.MenuScene);
        environment.AddComponent<EnvironmentShaderHelper>();
        Child("MenuFloor", environment).AddComponent<MeshRenderer>();
        Child("MenuWall", environment).AddComponent<MeshRenderer>();
        menus.MacLight = Child("MacLight", menus.MenuScene).AddComponent<Light>();
        // The light exists but starts disabled.
        menus.MacLight.enabled = false;

        GameObject canvas = Child("MenuCanvas", menus.MenuScene);
        // A null parent menu leaves the main menu visible and interactive from the start.
        MenuController main = menus.mainMenuController = Menu("MainMenu", canvas, Place("MainMenuCameraPos", root, new Vector3(0, 4, -9), new Vector3(15, 0, 0)), null);
        Button(main, "PlayButton", "{PLAY}", menus.GoPlay);
        Button(main, "OptionsButton", "{OPTIONS}", menus.GoOptionsMenu);
        Button(main, "CustomizeButton", "{CUSTOMIZE}", menus.GoCustomizeMenu);
        Button(main, "CreditsButton", "{CREDITS}", menus.GoCreditsMenu);
        Button(main, "LeaderboardsButton", "{LEADERBOARDS}", menus.ShowScoreBoards);
        menus.GameJoltButton = Button(main, "GameJoltButton", "{GAMEJOLT}", menus.LogGameJolt).gameObject;
        Button(main, "QuitButton", "{QUIT}", menus.QuitToDesktop);
        // The leaderboard text is a child but not a menu entry, so it does not shift the button
        // layout.
        menus.LeaderboardsUgui = Child("Leaderboards", main.gameObject).AddComponent<TextMeshProUGUI>();

        menus.OptionsMenuController = Panel("OptionsMenu", canvas, menus, menus.CameraPosToOptions);
        menus.CustomizeMenuController = Panel("CustomizeMenu", canvas, menus, menus.CameraPosToOptions);
        menus.CreditsMenuController = Panel("CreditsMenu", canvas, menus, menus.CameraPosToOptions);
        Label("CreditsText", menus.CreditsMenuController.gameObject, "{CREDITSTEXT}");
        // Added after the seven other entries, so its index is 7 and it sits at y = -60 × 7 =
        // -420.
        Button(main, "SignOutButton", "{SIGNOUT}", menus.LogOutGameJolt);
        GameOver(menus, root);
    }

    /// <summary>
    /// The game-over scene: the stats and score, the guest name prompt, submit, try again and menu.
    /// </summary>
    static void GameOver(MenuManager menus, GameObject root)
    {
        GameObject canvas = Child("GameOverCanvas", menus.GameoverScene);
        Label("StatsLabels", canvas, "{STATSLABELS}");
        menus.gameOverStatsText = Child("StatsText", canvas).AddComponent<TextMeshProUGUI>();
        // Empty source text. The returned LocalizationUpdateText lets the score be set later
        // through its text and variable.
        menus.gameOverScoreText = Label("ScoreText", canvas, string.Empty).GetComponent<LocalizationUpdateText>();
        MenuController menu = menus.GameOverMenuController = Menu("GameOverMenu", canvas, Place("GameOverCameraPos", root, new Vector3(0, 58, -26), new Vector3(40, 0, 0)), null);
        menus.ButtonGuestScoreSubmit = Button(menu, "SubmitScoreButton", "{SUBMITSCORE}", menus.StartSubmitGuestScore).gameObject;
        Button(menu, "TryAgainButton", "{TRYAGAIN}", menus.TryAgain);
        Button(menu, "GameOverMenuButton", "{MENU}", menus.GoMenu);

        menus.WhatNameGuestScore = Child("GuestNamePrompt", canvas);
        // The guest name prompt starts inactive.
        menus.WhatNameGuestScore.SetActive(false);
        Label("GuestNameQuestion", menus.WhatNameGuestScore, "{WHATNAME}");
        menus.guestNameInput = Child("GuestNameInput", menus.WhatNameGuestScore).AddComponent<TMP_InputField>();
        // Finishing the edit passes the name to SetGuestName; the type command reaches this
        // through onEndEdit.
        menus.guestNameInput.onEndEdit.AddListener(menus.SetGuestName);
        menu.inputFieldTMPs = new[] { menus.guestNameInput };
        // A plain Button on a label, not a menu entry, so it takes no place in the menu's buttons
        // or layout.
        Label("SubmitGuestButton", menus.WhatNameGuestScore, "{SUBMIT}").gameObject.AddComponent<Button>().onClick.AddListener(menus.SubmitGuestScore);
    }

    /// <summary>
    /// The pause menu prefab: resume and quit to menu.
    /// </summary>
    static MenuController PauseMenu()
    {
        GameObject pause = Child("PauseMenu", prefabs);
        pause.AddComponent<CanvasGroup>();
        MenuController menu = pause.AddComponent<MenuController>();
        // The pause menu is marked active from the start, unlike the menus built by Menu.
        menu.active = true;
        menu.unselectedColor = Color.white;
        menu.selectedColor = new Color(1f, 0.72f, 0.29f, 1f);
        foreach (string name in new[] { "Resume", "QuitToMenu" })
        {
            // Makes "ResumeButton" with "{RESUME}" at y 0 and "QuitToMenuButton" with
            // "{QUITTOMENU}" at y -60. Only the second has quitToMenu set.
            Entry<MenuButtonResumePause>(menu, pause, name + "Button", "{" + name.ToUpperInvariant() + "}").quitToMenu = name == "QuitToMenu";
        }
        return menu;
    }

    public const int FloorLayer = 10, WallLayer = 11;

    /// <summary>
    /// The level: the generator and its settings (easiest first), the room with its style's tile
    /// prefabs, the serializer that starts the game once the room is built, and the player.
    /// </summary>
    static void Level(MenuManager menus, GameManager game, ResourcesManager resources)
    {
        // Names layers 10 and 11 so that lookups by name find the floor and wall layers.
        LayerMask.SetLayerName(FloorLayer, "Floor");
        LayerMask.SetLayerName(WallLayer, "Walls");
        GameObject level = Child("Level", menus.GameplayScene);
        menus.levelSerializar = level.AddComponent<LevelSerializer>();
        menus.celularAutomata = game.celularAutomata = level.AddComponent<CelularAutomata>();
        // Each setting is larger than the one before: 30×30 with 1 altar and 2 spawns, then 40×40
        // with 2 and 4, then 50×50 with a 47% wall chance and 3 and 6.
        game.celularAutomataSettings.Add(new CelularAutomataSettings { MaxWidth = 30, MaxHeight = 30, WallPct = 45, MaxAltars = 1, maxRandomSpawn = 2 });
        game.celularAutomataSettings.Add(new CelularAutomataSettings { MaxWidth = 40, MaxHeight = 40, WallPct = 45, MaxAltars = 2, maxRandomSpawn = 4 });
        game.celularAutomataSettings.Add(new CelularAutomataSettings { MaxWidth = 50, MaxHeight = 50, WallPct = 47, MaxAltars = 3, maxRandomSpawn = 6 });

        // One RoomTileSystems component is shared by the menu manager and the serializer.
        RoomTileSystems room = menus.roomTileSystems = menus.levelSerializar.TempRoomSystems = level.AddComponent<RoomTileSystems>();
        room.style.FloorTile = new[] { Tile("FloorTile", false) };
        room.style.StraightWallTile = new[] { Tile("StraightWallTile", true) };
        room.style.CurvedInsideTile = new[] { Tile("CurvedInsideTile", true) };
        room.style.CurvedOutsideTile = new[] { Tile("CurvedOutsideTile", true) };
        room.style.ColumnWallTile = new[] { Tile("ColumnWallTile", true) };
        room.style.FilledSpaceTile = new[] { Tile("FilledSpaceTile", true) };
        SpawnableTile standingLight = Tile("StandingLight", true);
        // The light's child object is stored on the tile.
        standingLight.light = Child("Light", standingLight.gameObject).AddComponent<Light>().gameObject;
        room.style.StandingLight = new[] { standingLight };
        room.style.Spawnpoint = Tile("Spawnpoint", false, typeof(SpawnPoint));
        room.style.EnemySpawner = Tile("EnemySpawnerTile", false, typeof(EnemySpawner));
        room.style.SpawnDoorTile = Tile("SpawnDoorTile", true);
        room.style.DoorTile = Tile("DoorTile", false, typeof(GoalDoor));
        // The altar tile is built by Altar, which also needs the Prefabs holder.
        room.style.AltarTile = Altar();

        resources.playerPrefab = Player();
    }

    /// <summary>
    /// A tile prefab: a wall fills its 2 by 2 cell to head height on the wall layer, a floor is a
    /// thin slab on the floor layer.
    /// </summary>
    static SpawnableTile Tile(string name, bool wall, params System.Type[] components)
    {
        GameObject tile = Child(name, prefabs);
        // Walls go on layer 11 and floors on layer 10.
        tile.layer = wall ? WallLayer : FloorLayer;
        BoxCollider box = tile.AddComponent<BoxCollider>();
        // A wall box 3 high centred at 1.5 spans y 0 to 3. A floor slab 0.2 thick centred at -0.1
        // spans y -0.2 to 0, so its top lies at ground level.
        box.size = wall ? new Vector3(2, 3, 2) : new Vector3(2, 0.2f, 2);
        box.center = wall ? new Vector3(0, 1.5f, 0) : new Vector3(0, -0.1f, 0);
        tile.AddComponent<MeshRenderer>();
        // Extra components such as SpawnPoint, EnemySpawner or GoalDoor are added before
        // SpawnableTile.
        foreach (System.Type component in components) tile.AddComponent(component);
        return tile.AddComponent<SpawnableTile>();
    }

    /// <summary>
    /// The altar tile: it takes the souls of enemies killed near it, with its light, particles, the
    /// text of souls still wanted, and a spawner for when no enemy is near.
    /// </summary>
    static SpawnableTile Altar()
    {
        SpawnableTile tile = Tile("AltarTile", false);
        // This spawner does not spawn when the level starts.
        tile.gameObject.AddComponent<EnemySpawner>().spawnOnLevelStart = false;
        Child("AltarLight", tile.gameObject, new Vector3(0, 3, 0)).AddComponent<Light>();
        Child("AltarParticles", tile.gameObject).AddComponent<ParticleSystem>();
        Label("AltarText", tile.gameObject, "{SACRIFICESOULS}", new Vector3(0, 2, 0));
        AltarController altar = tile.gameObject.AddComponent<AltarController>();
        // Three souls complete the altar, counted within a range of 10.
        altar.SoulsToComplete = 3;
        altar.RangeToCount = 10;
        // The soul particle is kept under Prefabs, so it stays inactive.
        GameObject soul = Child("SoulParticle", prefabs);
        soul.AddComponent<ParticleSystem>();
        soul.AddComponent<VisualAbsorbParticle>();
        altar.spawnVisualSoulPrefab = soul.transform;
        altar.CompletedParticlePrefab = Child("AltarCompletedParticle", prefabs).AddComponent<ParticleSystem>().transform;
        return tile;
    }

    static PlayerController Player()
    {
        // The player's gun has a base cooldown of 0.25.
        GameObject player = Actor("Player", 0.25f);
        PlayerController controller = player.AddComponent<PlayerController>();
        player.AddComponent<PlayerInput>();
        return controller;
    }

    /// <summary>
    /// An actor prefab: its body, renderer, movement that walls block, health, animator helper, gun
    /// with its own projectile, and sounds.
    /// </summary>
    static GameObject Actor(string name, float cooldown)
    {
        GameObject actor = Child(name, prefabs);
        BoxCollider body = actor.AddComponent<BoxCollider>();
        // A box centred at 0.8 with height 1.6 spans y 0 to 1.6, standing on the floor.
        body.size = new Vector3(0.7f, 1.6f, 0.7f);
        body.center = new Vector3(0, 0.8f, 0);
        actor.AddComponent<SkinnedMeshRenderer>();
        // 1 << 11 gives mask 2048, so movement tests collide only with walls.
        actor.AddComponent<ActorMovement>().wallMask = 1 << WallLayer;
        actor.AddComponent<ActorHealth>();
        actor.AddComponent<AnimatorHelper>();
        ActorGun gun = actor.AddComponent<ActorGun>();
        gun.baseCooldown = cooldown;
        // Each actor gets its own projectile prefab, for example "PlayerProjectile".
        gun.projectilePrefab = Projectile(name + "Projectile");
        FmodHelper sounds = actor.AddComponent<FmodHelper>();
        // Event paths are built from the actor's name, for example "event:/Player/Hurt".
        sounds.SpawnEvent = "event:/" + name + "/Spawn";
        sounds.HurtEvent = "event:/" + name + "/Hurt";
        sounds.DeathEvent = "event:/" + name + "/Death";
        sounds.DashStartedEvent = "event:/" + name + "/Dash";
        sounds.ReleaseAttackEvent = "event:/" + name + "/Shoot";
        sounds.ProjectileHitActorEvent = "event:/Projectile/HitActor";
        sounds.ProjectileHitWallEvent = "event:/Projectile/HitWall";
        return actor;
    }

    static ProjectileController Projectile(string name)
    {
        GameObject projectile = Child(name, prefabs);
        projectile.AddComponent<MeshRenderer>();
        ProjectileController controller = projectile.AddComponent<ProjectileController>();
        controller.wallMask = 1 << WallLayer;
        return controller;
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
        // A child menu starts hidden and ignores clicks and raycasts until it is opened.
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
            // Back calls Get.FadeCanvasGroup on the panel's group with 0 and 0.25, deactivates the
            // panel, and asks the manager to fade the main menu back in.
            Get.FadeCanvasGroup(group, 0, 0.25f);
            panel.Deactivate();
            menus.FadeInMenu();
        });
        return panel;
    }

    static MenuButton Button(MenuController menu, string name, string text, UnityAction onClick)
    {
        // A button goes directly under its menu's own object.
        MenuButton button = Entry<MenuButton>(menu, menu.gameObject, name, text);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A menu entry of the given kind under parent, laid out by its index in the menu.
    /// </summary>
    static T Entry<T>(MenuController menu, GameObject parent, string name, string text) where T : MenuButton
    {
        // The offset comes from the count before adding, so the third entry sits at y = -60 × 2 =
        // -120.
        GameObject button = Child(name, parent, new Vector3(0, -60 * menu.buttons.Count, 0));
        TextMeshProUGUI label = button.AddComponent<TextMeshProUGUI>();
        label.text = text;
        button.AddComponent<LocalizationUpdateText>();
        T entry = button.AddComponent<T>();
        entry.textPro = label;
        menu.buttons.Add(entry);
        return entry;
    }
}
