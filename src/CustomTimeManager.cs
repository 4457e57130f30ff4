using UnityEngine;
using DG.Tweening;

/// <summary>
/// Slows the game's time to a stop for the pause and brings it back, on real time so the tweens
/// still run while time stands.
/// </summary>
public class CustomTimeManager : MonoBehaviour
{
    static CustomTimeManager _instance;
    Tween timeTween;

    public static CustomTimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CustomTimeManager>();
                if (_instance == null) _instance = new GameObject("CustomTimeManager").AddComponent<CustomTimeManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Frame time that goes on while paused.
    /// </summary>
    public float DeltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }

    public void Pause(float duration)
    {
        TweenTimeScale(0f, duration);
    }

    public void Play(float duration, float timeScale)
    {
        TweenTimeScale(timeScale, duration);
    }

    void TweenTimeScale(float target, float duration)
    {
        if (timeTween != null) timeTween.Kill();
        timeTween = DOTween.To(x => { Time.timeScale = x; }, Time.timeScale, target, duration).SetUpdate(UpdateType.Normal, true);
    }
}
