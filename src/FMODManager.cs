/*
 * Plays the game's music and interface sounds through the FMOD Studio runtime. Only one music
 * instance is held at a time. PlayMusic stops and releases the current instance before it creates
 * the next one, and a request for the track that is already playing does nothing. Interface
 * one-shots play at this object's position, and the altar sounds play at a position the caller
 * gives. On Start, the saved sfx and music levels (0 to 10, default 10) are read from SaveManager
 * and applied to the two buses.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// The game's music and interface sounds: one music instance at a time (menu, gameplay or game
/// over), one-shots for the menus and altars, and the sfx and music volumes (0 to 10).
/// </summary>
public class FMODManager : MonoBehaviour
{
    static FMODManager _instance;

    public static FMODManager instance
    {
        get
        {
            // The object is looked up on first use and the reference is kept. It is looked up
            // again whenever the cached reference compares equal to null, which Unity also reports
            // for a destroyed object.
            if (_instance == null) _instance = FindObjectOfType<FMODManager>();
            return _instance;
        }
    }

    [EventRef] public string MenuMusicEvent;
    [EventRef] public string GameplayMusicEvent;
    [EventRef] public string GameOverMusicEvent;
    [EventRef] public string EnterZoomEvent;
    [EventRef] public string BeginGameEvent;
    [EventRef] public string HoverEvent;
    [EventRef] public string ClickEvent;
    [EventRef] public string NextLevelEvent;
    [EventRef] public string AltarCaptureEvent;
    [EventRef] public string AltarCompleteEvent;

    /// <summary>
    /// These bus paths are passed to RuntimeManager.GetBus each time the volumes are set.
    /// </summary>
    public string SfxBus = "bus:/SFX";
    public string MusicBus = "bus:/Music";

    EventInstance music;
    /// <summary>
    /// PlayMusic compares against this path, so a second request for the same track leaves it
    /// playing instead of restarting it.
    /// </summary>
    string musicPlaying;

    void Start()
    {
        PickSaveManagerVolume();
    }

    void PlayMusic(string path)
    {
        if (musicPlaying == path) return;
        // ALLOWFADEOUT lets the old track fade out while the new instance starts. Release frees
        // the old instance once it has stopped.
        music.stop(STOP_MODE.ALLOWFADEOUT);
        music.release();
        musicPlaying = path;
        music = RuntimeManager.CreateInstance(path);
        music.start();
    }

    public void PlayMenuMusic() { PlayMusic(MenuMusicEvent); }
    public void PlayGameplayMusic() { PlayMusic(GameplayMusicEvent); }
    public void PlayBadGameOverMusic() { PlayMusic(GameOverMusicEvent); }

    public void Hover() { RuntimeManager.PlayOneShot(HoverEvent, transform.position); }
    public void Click() { RuntimeManager.PlayOneShot(ClickEvent, transform.position); }
    public void NextLevelSound() { RuntimeManager.PlayOneShot(NextLevelEvent, transform.position); }
    public void AltarCapture(Vector3 position) { RuntimeManager.PlayOneShot(AltarCaptureEvent, position); }
    public void AltarComplete(Vector3 position) { RuntimeManager.PlayOneShot(AltarCompleteEvent, position); }

    /// <summary>
    /// Sets the volumes at once, without saving them.
    /// </summary>
    public void ForceVolumes(int sfxVolume, int musicVolume)
    {
        // The clamped level divided by 10 gives the bus volume: 7 becomes 0.7, 15 becomes 1, and
        // -3 becomes 0.
        RuntimeManager.GetBus(SfxBus).setVolume(Mathf.Clamp(sfxVolume, 0, 10) / 10f);
        RuntimeManager.GetBus(MusicBus).setVolume(Mathf.Clamp(musicVolume, 0, 10) / 10f);
    }

    public void PickSaveManagerVolume()
    {
        // When a key has no saved value, full volume (10) is used.
        ForceVolumes(SaveManager.GetInt("sfxvolume", 10), SaveManager.GetInt("mvolume", 10));
    }
}
