/// <summary>
/// Sound start-up for the menus: applies the saved volumes once the FMOD manager is in the scene.
/// </summary>
public static class SoundManager
{
    public static void Init()
    {
        if (FMODManager.instance != null)
            FMODManager.instance.PickSaveManagerVolume();
    }
}
