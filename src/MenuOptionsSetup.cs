/*
 * Manages the options menu through four MenuButtonOptions controls. Initialize runs once: it
 * records each control's starting value, fills the language labels from the loaded language
 * resources and pushes the current volumes to FMOD. applyOptions stores every value through
 * SaveManager and applies screen shake, language and volume. DiscardSFXMusicVolume restores
 * volumes from saved settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuOptionsSetup : MonoBehaviour
{

    public MenuButtonOptions sfxButton, musicButton, languagesButton, ScreenShakeButton;

    Resolution[] resolutions;
    int currentRes;

    bool Init;
    /// <summary>
    /// Index order is 0 sfx, 1 music, 2 screen shake, 3 language; UpdateSFXMusicVolume reads slots
    /// 0 and 1 as the volumes.
    /// </summary>
    MenuButtonOptions[] options = new MenuButtonOptions[4];
    int[] originalOptions = new int[4];

    void Start()
    {
        Initialize();
    }
    public void Initialize()
    {
        if (Init)
        {
            return;
        }
        Init = true;
        options[0] = sfxButton;
        options[1] = musicButton;
        options[3] = languagesButton;
        options[2] = ScreenShakeButton;

        for (int i = 0; i < options.Length; i++)
        {
            originalOptions[i] = options[i].currentValue;
        }

        languagesButton.maximumValue = ResourcesManager.get.Languages.Length - 1;
        languagesButton.textPerValue = new string[ResourcesManager.get.Languages.Length];
        for (int i = 0; i < languagesButton.textPerValue.Length; i++)
        {
            // Keeps the part of the name after the first underscore and turns any remaining
            // underscores into spaces, so "Lang_Pt_Br" becomes "Pt Br". A name without an
            // underscore is kept whole, since IndexOf returns -1.
            string lang = ResourcesManager.get.Languages[i].name.Substring(ResourcesManager.get.Languages[i].name.IndexOf('_') + 1);
            lang = lang.Replace('_', ' ');
            languagesButton.textPerValue[i] = lang;
        }

        languagesButton.ChangeValue(LocalizationManager.lastReadLanguage);

        UpdateSFXMusicVolume();
    }

    public void applyOptions()
    {
        SaveManager.SetInt("sfxvolume", sfxButton.currentValue);
        SaveManager.SetInt("mvolume", musicButton.currentValue);

        SaveManager.SetInt("screenshake", ScreenShakeButton.currentValue);
        if(CameraManager.instance != null)
        CameraManager.instance.screenshakeenabled = ScreenShakeButton.currentValue == 1;

        SaveManager.SetInt("Language", languagesButton.currentValue);

        SaveManager.Save();

        // Reloads text only when the chosen language differs from the one last read.
        if (languagesButton.currentValue != LocalizationManager.lastReadLanguage)
        {
            LocalizationManager.instance.ReadLanguage(languagesButton.currentValue);
        }

        FMODManager.instance.PickSaveManagerVolume();
    }

    public void SetDefaultValues()
    {
        for (int i = 0; i < options.Length; i++)
        {
            options[i].SetDefaultValue();
        }
    }

    public void UpdateSFXMusicVolume()
    {
        if (options.Length < 2 || options == null || options[1] == null || options[0] == null)
            return;

        int musicVol = options[1].currentValue;
        int soundVol = options[0].currentValue;
        // Previews volume changes live without saving them.
        FMODManager.instance.ForceVolumes(soundVol, musicVol);
    }

    public void DiscardSFXMusicVolume()
    {
        FMODManager.instance.PickSaveManagerVolume();
    }
}
