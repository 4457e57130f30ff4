/*
 * Tests the options and customize panels through typed commands, then calls the rules under them
 * directly: key translation, value wrapping and the colour JSON. Settings applied in one Commands
 * are read back by a later Panel call, which builds a new Commands the way a restart would. Bus
 * reads the volume RuntimeManager holds for an FMOD bus; a setting of 10 reads as 1 and 9 as 0.9.
 */
using System;
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options, the customize panel and the low-end path, then the rules they rest on. Each test
// keeps its saved settings in a file of its own.
public class OptionsTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    public OptionsTests()
    {
        PlayerPrefs.FilePath = prefs;
    }

    public void Dispose()
    {
        // Deleting the file and resetting the path keeps saved settings from reaching other tests.
        // Quality level 3 is restored because the low-end test lowers it to 0.
        File.Delete(prefs);
        PlayerPrefs.FilePath = null;
        QualitySettings.SetQualityLevel(3);
    }


    Commands Panel(string name)
    {
        Commands game = new Commands(output, false);
        Typed.Run(game, output, "wait 4", "click " + name + "Button", "wait 1");
        return game;
    }

    // Down to the next option, then one step left or right.
    static string[] Next(int step) { return new[] { "press DownButton", "axis Horizontal " + step, "wait 0.3", "axis Horizontal 0", "wait 0.3" }; }

    static float Bus(string name) { return RuntimeManager.BusVolumes["bus:/" + name]; }

    [Fact]
    public void OptionsAreHeardAtOnceAppliedAfterARestartAndDiscardedByBack()
    {
        Commands game = Panel("Options");
        // Stepping right from 10 wraps sound effects to 0, which is heard at once as a bus volume
        // of 0.
        Typed.Run(game, output, Next(1));
        Assert.Equal(0f, Bus("SFX"));
        Assert.Contains("SfxButton: Sound effects: 10", Typed.Run(game, output, "click DefaultsButton", "show"));
        Assert.Equal(1f, Bus("SFX"));
        // From the defaults this lowers music from 10 to 9, turns screen shake to No and moves the
        // language one step on, as the later assertions read back.
        Typed.Run(game, output, Next(-1).Concat(Next(-1)).Concat(Next(1)).ToArray());
        // Pressing Attack on the button below the options applies them, so the labels switch to
        // Spanish and screen shake is turned off.
        string applied = Typed.Run(game, output, "press DownButton", "wait 0.3", "press Attack", "wait 0.5", "show");
        Assert.Contains("LanguageButton: Idioma: Espanol", applied);
        Assert.Contains("OptionsMenuBackButton: Volver", applied);
        Assert.False(CameraManager.instance.screenshakeenabled);

        // A new Panel builds a new game that loads the settings saved to this test's file.
        game = Panel("Options");
        string restarted = Typed.Run(game, output, "show");
        Assert.Contains("SfxButton: Efectos: 10", restarted);
        Assert.Contains("MusicButton: Música: 9", restarted);
        Assert.Contains("ScreenShakeButton: Temblor de pantalla: No", restarted);
        Assert.Equal(0.9f, Bus("Music"));
        Assert.False(CameraManager.instance.screenshakeenabled);
        // A second manager, as another scene would bring, leaves the chosen language loaded.
        int language = LocalizationManager.lastReadLanguage;
        new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
        Assert.Equal(language, LocalizationManager.lastReadLanguage);

        // Lowering sound effects to 9 is heard at once. Back then returns the bus to 1 because the
        // change was never applied.
        Typed.Run(game, output, Next(-1));
        Assert.Equal(0.9f, Bus("SFX"));
        Typed.Run(game, output, "press Back", "wait 1");
        Assert.Equal(1f, Bus("SFX"));

        // Setting the slider directly also updates the bus; 3 gives 0.3.
        GameObject.Find("MusicSlider").GetComponent<Slider>().value = 3;
        Assert.Equal(0.3f, Bus("Music"));
    }

    [Fact]
    public void ColoursArePickedPerGradientRandomizedAndWornByTheNextPlayer()
    {
        Commands game = Panel("Customize");
        Material body = MenuManager.get.mainMenuCharacter.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
        Color start = body.GetColor("_ClothingStart");
        // Randomize changes the clothing start colour on the menu character's shared material.
        Typed.Run(game, output, "click RandomizeButton");
        Assert.NotEqual(start, body.GetColor("_ClothingStart"));

        // 33, CC and 66 are 51, 204 and 102 out of 255, which is this colour.
        Color typed = new Color(0.2f, 0.8f, 0.4f, 1f);
        Image preview = GameObject.Find("ClothingStartButton").GetComponentInChildren<Image>();
        Typed.Run(game, output, "click ClothingStartButton", "wait 0.5", "type ColorPicker #33CC66");
        Assert.Equal(typed, body.GetColor("_ClothingStart"));
        // The material takes the typed colour at once, while the button's preview image updates
        // only after Back closes the picker.
        Assert.NotEqual(typed, preview.color);
        Assert.Contains("menu CustomizeMenu >", Typed.Run(game, output, "press Back", "wait 0.5", "show"));
        Assert.Equal(typed, preview.color);

        // After applying, the colours carry into the game: the first player's material has the
        // same clothing start colour.
        Typed.Run(game, output, "click ApplyColorsButton", "press Back", "wait 1.5", "click PlayButton", "wait 6");
        Assert.Equal(typed, PlayerController.Players[0].GetComponent<SkinnedMeshRenderer>().sharedMaterial.GetColor("_ClothingStart"));
    }

    [Fact]
    public void LowQualityUsesTheLowEndMaterialAndLightWithoutPostProcessing()
    {
        // Quality level 0 is set before the game starts, so the menu is built for it.
        QualitySettings.SetQualityLevel(0);
        Typed.Run(new Commands(output, false), output, "wait 4");
        Assert.StartsWith("PlayerMaterialMac", MenuManager.get.mainMenuCharacter.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.name);
        Assert.True(MenuManager.get.MacLight.enabled);
        Assert.False(CameraManager.instance.ppBehaviour.enabled);
    }

    [Fact]
    public void TranslationFillsKeysBreaksLinesAndReversesRightToLeftWords()
    {
        new Commands(output, false);
        // Keys match regardless of case, and a backslash N with the spaces around it becomes one
        // line break.
        LocalizationManager.instance.langDict["greeting"] = "Hello \\N world\\Nagain";
        LocalizationManager.instance.langDict["peace"] = "abc שלום";
        Assert.Equal("Hello" + Environment.NewLine + "world" + Environment.NewLine + "again!", LocalizationManager.DoTranslate("{GREETING}!"));
        // A key with no entry comes back as its own name in lower case, without braces.
        Assert.Equal("missing", LocalizationManager.DoTranslate("{Missing}"));
        Assert.Equal("abc שלום", LocalizationManager.DoTranslate("{peace}"));
        // With lastReadLanguage at 8, the words come out in reverse order and the Hebrew word's
        // letters are reversed, while abc keeps its letters.
        LocalizationManager.lastReadLanguage = 8;
        Assert.Equal("םולש abc", LocalizationManager.DoTranslate("{peace}"));
    }

    [Fact]
    public void OptionValuesWrapAroundAtBothEnds()
    {
        GameObject button = new GameObject("Option");
        // The fields are set while the object is inactive, so they are in place before the
        // component's start-up code runs on activation.
        button.SetActive(false);
        MenuButtonOptions option = button.AddComponent<MenuButtonOptions>();
        option.textPerValue = new string[0];
        option.maximumValue = 2;
        button.SetActive(true);
        // Going past the maximum of 2 wraps to 0, and going below 0 wraps to 2.
        option.ChangeValue(3);
        Assert.Equal(0, option.currentValue);
        option.ChangeValue(-1);
        Assert.Equal(2, option.currentValue);
    }

    [Fact]
    public void ColourJsonRoundTripsAndLockedGroupsKeepTheirColours()
    {
        string json = "{\"G1_1\":\"RGBA(0.100, 0.200, 0.300, 1.000)\",\"G1_2\":\"RGBA(0.400, 0.500, 0.600, 0.500)\","
            + "\"G2_1\":\"RGBA(0.700, 0.800, 0.900, 1.000)\",\"G2_2\":\"RGBA(1.000, 0.000, 0.000, 1.000)\","
            + "\"G3_1\":\"RGBA(0.000, 1.000, 0.000, 1.000)\",\"G3_2\":\"RGBA(0.000, 0.000, 1.000, 1.000)\","
            + "\"G6_1\":\"RGBA(0.250, 0.250, 0.250, 1.000)\",\"G6_2\":\"RGBA(0.750, 0.750, 0.750, 1.000)\"}";
        ShaderColorHelper shader = new GameObject("Character").AddComponent<ShaderColorHelper>();
        shader.ColorCombination = json;
        shader.InspectorChangeColors();
        // Applying the JSON and reading it back gives the identical string, down to the
        // three-decimal numbers.
        Assert.Equal(json, shader.CurrentToJson());

        Material material = new Material((Shader)null);
        // With these flags, G1 is written to the eyes and G3 to the clothing, while skin and
        // details stay at the default colour.
        Get.SetGradientsFromText(material, json, true, false, true, false);
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), material.GetColor("_EyesStart"));
        Assert.Equal(new Color(0f, 0f, 1f, 1f), material.GetColor("_ClothingEnd"));
        Assert.Equal(default(Color), material.GetColor("_SkinStart"));
        Assert.Equal(default(Color), material.GetColor("_DetailsEnd"));
    }
}
