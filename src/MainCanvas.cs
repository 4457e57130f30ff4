using UnityEngine;

/// <summary>
/// The screen-space canvas; shows the gameplay interface while a level runs.
/// </summary>
public class MainCanvas : MonoBehaviour
{
    static MainCanvas _instance;
    public CanvasGroup gameplayCanvas;

    public static MainCanvas instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<MainCanvas>();
            return _instance;
        }
    }

    public void ShowGameplayCanvas(float duration)
    {
        Get.FadeCanvasGroup(gameplayCanvas, 1, duration);
    }

    public void HideGameplayCanvas(float duration)
    {
        Get.FadeCanvasGroup(gameplayCanvas, 0, duration);
    }
}
