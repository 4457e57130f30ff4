/*
 * Builds the options and customize menus onto existing panels at run time. OptionsAndCustomize
 * loads the player materials and gives PlayerMaterial and DefaultColors to the player prefab and
 * to the menu character's body and gun. It then passes the panels to OptionsPanel and
 * CustomizePanel. OptionsPanel ties the volume, language and screen-shake options to one
 * MenuOptionsSetup, and puts two sliders on a child object. CustomizePanel ties eight colour
 * buttons and a hidden hex-fed colour picker to one MenuCustomizeCharacter, which edits the menu
 * character's ShaderColorHelper.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options and customize panels, the volume sliders, the menu character and the player's
/// colours, and the low-end material, light and post-processing.
/// </summary>
public static partial class Scene
{
    // The character's colours until the user saves their own (the shader's inspector value).
    const string DefaultColors = "{\"G1_1\":\"RGBA(0.200, 0.600, 1.000, 1.000)\",\"G1_2\":\"RGBA(0.050, 0.150, 0.400, 1.000)\","
        + "\"G2_1\":\"RGBA(0.900, 0.700, 0.550, 1.000)\",\"G2_2\":\"RGBA(0.500, 0.350, 0.250, 1.000)\","
        + "\"G3_1\":\"RGBA(0.300, 0.500, 0.300, 1.000)\",\"G3_2\":\"RGBA(0.100, 0.200, 0.100, 1.000)\","
        + "\"G6_1\":\"RGBA(0.800, 0.700, 0.200, 1.000)\",\"G6_2\":\"RGBA(0.400, 0.300, 0.100, 1.000)\"}";

    /// <summary>
    /// Resources.Load gives null for a missing asset, and that null would then be set on every
    /// renderer below; the prefab and the menu character each get their own helper with the same
    /// default JSON.
    /// </summary>
    static partial void OptionsAndCustomize(MenuManager menus, ResourcesManager resources)
    {
        resources.PlayerMaterial = Resources.Load<Material>("PlayerMaterial");
        resources.PlayerMaterialMac = Resources.Load<Material>("PlayerMaterialMac");
        // First throws InvalidOperationException when no root is named CameraRig, so that root
        // must already be in roots.
        CameraManager cameras = roots.First(root => root.name == "CameraRig").GetComponent<CameraManager>();
        cameras.ppBehaviour = cameras.shakeTransform.gameObject.AddComponent<Behaviour>();

        SkinnedMeshRenderer playerBody = resources.playerPrefab.GetComponent<SkinnedMeshRenderer>();
        playerBody.sharedMaterial = resources.PlayerMaterial;
        // The JSON's keys G1, G2, G3 and G6, each with _1 and _2, are the same eight slots
        // CustomizePanel makes colour buttons for.
        playerBody.gameObject.AddComponent<ShaderColorHelper>().ColorCombination = DefaultColors;

        GameObject character = menus.mainMenuCharacter.gameObject;
        Child("Body", character).AddComponent<SkinnedMeshRenderer>().sharedMaterial = resources.PlayerMaterial;
        Child("Gun", character).AddComponent<MeshRenderer>().sharedMaterial = resources.PlayerMaterial;
        ShaderColorHelper shader = character.AddComponent<ShaderColorHelper>();
        shader.ColorCombination = DefaultColors;

        OptionsPanel(menus.OptionsMenuController);
        CustomizePanel(menus.CustomizeMenuController, shader);
    }

    static void OptionsPanel(MenuController panel)
    {
        MenuOptionsSetup setup = panel.gameObject.AddComponent<MenuOptionsSetup>();
        // The volumes have maximum 10 and default 10, matching the 0–10 sliders made below. Screen
        // shake has maximum 1 and the texts {OFF} then {ON}. Options given no texts get an empty
        // params array, not null.
        setup.sfxButton = Option(panel, "SfxButton", "{SFXVOLUME}: ", "sfxvolume", 10, 10);
        setup.musicButton = Option(panel, "MusicButton", "{MUSICVOLUME}: ", "mvolume", 10, 10);
        setup.languagesButton = Option(panel, "LanguageButton", "{LANGUAGE}: ", "Language", 0, 0);
        setup.ScreenShakeButton = Option(panel, "ScreenShakeButton", "{SCREENSHAKE}: ", "screenshake", 1, 1, "{OFF}", "{ON}");
        setup.sfxButton.onClick.AddListener(setup.UpdateSFXMusicVolume);
        setup.musicButton.onClick.AddListener(setup.UpdateSFXMusicVolume);
        Button(panel, "ApplyOptionsButton", "{APPLY}", setup.applyOptions);
        Button(panel, "DefaultsButton", "{DEFAULTS}", setup.SetDefaultValues);
        // Leaving without applying discards: the saved values come back, and their volumes.
        panel.BackButton.onClick.AddListener(setup.SetDefaultValues);
        // UnityEvent listeners run in the order added, so this runs after SetDefaultValues has put
        // the saved values back.
        panel.BackButton.onClick.AddListener(setup.DiscardSFXMusicVolume);

        GameObject sliders = Child("VolumeSliders", panel.gameObject, new Vector3(300, 0, 0));
        OptionsMenu menu = sliders.AddComponent<OptionsMenu>();
        menu.sfxSlider = VolumeSlider("SfxSlider", sliders);
        menu.musicSlider = VolumeSlider("MusicSlider", sliders);
    }

    /// <summary>
    /// Entry builds the button and its label from name and prefix. After that, option.name is
    /// overwritten with key, so later reads of it give sfxvolume rather than SfxButton.
    /// </summary>
    static MenuButtonOptions Option(MenuController panel, string name, string prefix, string key, int maximum, int defaultValue, params string[] texts)
    {
        MenuButtonOptions option = Entry<MenuButtonOptions>(panel, panel.gameObject, name, prefix);
        option.prefix = prefix;
        option.name = key;
        option.maximumValue = maximum;
        option.defaultValue = defaultValue;
        option.textPerValue = texts;
        return option;
    }

    /// <summary>
    /// minValue keeps its default of 0, so with wholeNumbers the slider has eleven steps, 0 through
    /// 10.
    /// </summary>
    static Slider VolumeSlider(string name, GameObject parent)
    {
        Slider slider = Child(name, parent).AddComponent<Slider>();
        slider.maxValue = 10;
        slider.wholeNumbers = true;
        return slider;
    }

    static void CustomizePanel(MenuController panel, ShaderColorHelper shader)
    {
        MenuCustomizeCharacter customizer = panel.gameObject.AddComponent<MenuCustomizeCharacter>();
        customizer.ShaderHelper = shader;
        GameObject buttons = Child("CustomizeButtons", panel.gameObject);
        customizer.ButtonsGroup = buttons.AddComponent<CanvasGroup>();
        // With false, the back button keeps its local position, rotation and scale. As a child of
        // CustomizeButtons it falls under ButtonsGroup's alpha, interactable and raycast settings
        // together with the colour buttons.
        panel.BackButton.transform.SetParent(buttons.transform, false);
        customizer.ImageG1_1 = ColorButton(panel, buttons, "Eyes", 1, 1);
        customizer.ImageG1_2 = ColorButton(panel, buttons, "Eyes", 1, 2);
        customizer.ImageG2_1 = ColorButton(panel, buttons, "Skin", 2, 1);
        customizer.ImageG2_2 = ColorButton(panel, buttons, "Skin", 2, 2);
        customizer.ImageG3_1 = ColorButton(panel, buttons, "Clothing", 3, 1);
        customizer.ImageG3_2 = ColorButton(panel, buttons, "Clothing", 3, 2);
        customizer.ImageG6_1 = ColorButton(panel, buttons, "Details", 6, 1);
        customizer.ImageG6_2 = ColorButton(panel, buttons, "Details", 6, 2);
        Entry<MenuButton>(panel, buttons, "RandomizeButton", "{RANDOMIZE}").onClick.AddListener(customizer.Randomize);
        Entry<MenuButton>(panel, buttons, "ApplyColorsButton", "{APPLY}").onClick.AddListener(customizer.ApplyColors);
        // Opening the panel reads the character's colours into the editor.
        panel.onMenuActivated.AddListener(customizer.CurrentToJson);

        // The picker, with its hex colour field.
        GameObject picker = Child("ColorPicker", panel.gameObject, new Vector3(300, 0, 0));
        customizer.HSVPickerGroup = picker.AddComponent<CanvasGroup>();
        // The picker starts invisible, not interactive and not blocking raycasts, so clicks pass
        // through to whatever lies under it until these change.
        customizer.HSVPickerGroup.alpha = 0;
        customizer.HSVPickerGroup.interactable = false;
        customizer.HSVPickerGroup.blocksRaycasts = false;
        customizer.picker = picker.AddComponent<ColorPicker>();
        picker.AddComponent<InputField>().onEndEdit.AddListener(text => HexColor(customizer.picker, text));
    }

    static Image ColorButton(MenuController panel, GameObject parent, string group, int gradient, int position)
    {
        // Group Eyes with position 1 gives the object name EyesStartButton and the label {EYES} 1.
        // Any position other than 1 gives End, so Eyes with 2 gives EyesEndButton and {EYES} 2.
        MenuButtonColors button = Entry<MenuButtonColors>(panel, parent, group + (position == 1 ? "Start" : "End") + "Button", "{" + group.ToUpperInvariant() + "} " + position);
        button.gradNumber = gradient;
        button.startEnd = position;
        button.ColorPreview = Child("Preview", button.gameObject, new Vector3(-40, 0, 0)).AddComponent<Image>();
        return button.ColorPreview;
    }

    static void HexColor(ColorPicker picker, string text)
    {
        uint rgb;
        // Needs exactly six hex digits after any leading '#' characters. For #FF8000, rgb is
        // 0xFF8000: red 255/255 = 1, green 128/255 ≈ 0.502, blue 0, and alpha is always 1. Three-
        // or eight-digit codes and non-hex text fail and leave the picker's colour unchanged.
        if (text.TrimStart('#').Length == 6 && uint.TryParse(text.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
            picker.CurrentColor = new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f, 1f);
    }
}
