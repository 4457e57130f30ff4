/*
 * Keeps a single full-screen fader image and loading overlay alive across scenes and animates them
 * with DOTween. The static accessor finds or instantiates the one instance, and the static Fade
 * and FadeInstant calls go through it, killing any running image tween before starting the next.
 * finishedFading then recomputes isFilled from the image's final alpha. Loading progress goes
 * through the SetLoading overloads, which tween the bar's fill.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class FaderManager : MonoBehaviour {
    public static bool isShuttingDown = false;
    private void OnApplicationQuit() {
        isShuttingDown = true;
    }

    public const int FadeBlack = 1, FadeClear = 0;

    private static FaderManager _instance;

    public static FaderManager get {
        get {
            // Once quitting has begun, no lookup or creation happens, so the accessor can return
            // null during teardown.
            if (_instance == null && !isShuttingDown) {
                _instance = FindObjectOfType<FaderManager>();
                if (!_instance) {
                    GameObject dude = Instantiate(ResourcesManager.get.FaderManager);
                    dude.name = "FaderManager";
                    _instance = dude.GetComponent<FaderManager>();
                }
                // Applied to both a found and a newly created instance, so the fader survives
                // scene loads either way.
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private void Awake() {
        if (isShuttingDown) {
            return;
        }

        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this);
        } else {
            // A second copy, for example one placed in a later scene, removes its own object so
            // only the first instance remains.
            if (this != _instance) {
                Destroy(gameObject);
            }
        }
    }

    public Image faderImg;

    public static bool isFading;
    public static bool isFilled;

    public Image LoadingBG;
    public Image LoadingBar;
    public TextMeshProUGUI LoadingText;
    public CanvasGroup loadingCG;

    public void DoLoading(bool status, float loadingDelay = 0.5f) {
        loadingCG.DOKill();
        // Alpha is always reset first: false leaves the overlay hidden at once, and true fades it
        // back in after the delay.
        loadingCG.alpha = 0;
        if (status) {
            LoadingBar.fillAmount = 0;
            ShowLoading(loadingDelay);
        }
    }

    void ShowLoading(float loadingDelay = 0.5f) {
        loadingCG.DOFade(1, 0.2f).SetDelay(loadingDelay);
        // Killing the old tweens first keeps repeated calls from stacking endless yoyo loops on
        // the text and its scale.
        LoadingText.DOKill();
        LoadingText.rectTransform.DOKill();
        LoadingText.color = Color.grey.ColorTo(Color.white, 0.5f);
        LoadingText.transform.localScale = Vector3.one;
        LoadingText.rectTransform.DOScale(Vector3.one * 1.05f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        LoadingText.DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
    }

    public void SetColor(Color setcolor, float thisalpha) {
        faderImg.color = setcolor.SetAlpha(thisalpha);
    }

    public void SetLoading() {
        SetLoading(ResourcesManager.get.currentStep, ResourcesManager.get.maxStepsCelularAutomata);
    }

    public void SetLoading(int current, int max) {
        // The float cast avoids integer division, so 3 of 4 steps gives 0.75 rather than 0.
        SetLoading((float)current / max);
    }

    public void SetLoading(float amount) {
        LoadingBar.DOKill();
        LoadingBar.DOFillAmount(amount, 0.3f).SetEase(Ease.OutExpo);
    }

    public static void FadeInstant(float fadeValue) {        
        @get.faderImg.DOKill();        
        @get.faderImg.color = new Color(0, 0, 0, fadeValue);
        finishedFading();
    }

    public static void Fade(float result, float duration, bool overrideColor = false) {
        if (!overrideColor) {
            @get.SetColor(Color.black, @get.faderImg.color.a);
        }

        // When the current alpha is not more than 0.05 above the target, the image first snaps to
        // the opposite extreme. For example, alpha 0.2 fading to 1 gives 0.2 − 1 = −0.8, so it
        // jumps to 0 and then tweens up to 1.
        if (Mathf.Abs(@get.faderImg.color.a) - Mathf.Abs(result) < 0.05f) {
            @get.faderImg.color = @get.faderImg.color.SetAlpha(result > 0.9f ? 0 : 1);
        }
        @get.DoLoading(false, 0.5f);
        @get.faderImg.DOKill();
        // The completion callback recomputes isFilled from the alpha the tween ends on.
        @get.faderImg.DOFade(result, duration).OnComplete(finishedFading);
    }

    public static void finishedFading() {
        isFading = false;
        // Treats anything above 0.99 as fully black, which absorbs tiny float differences from the
        // tween.
        isFilled = @get.faderImg.color.a > .99f;
    }


}
