/*
 * A selectable menu entry driven by a MenuController. Selecting it enlarges it to 1.2 times its
 * size with a DOTween scale, swaps in hoverSprite and recolours its text. A click plays a sound,
 * fires onClick through Press and shakes the scale. Mouse and UI pointer events share one path:
 * OnPointerEnter leads to OnMouseEnter and then buttonSelected, and OnPointerClick leads to
 * OnMouseDown and then buttonClicked, with each step repeating the controller-state guards.
 * originalSize is captured once and is the base that every scale tween and ResetScale returns to.
 * Subclasses extend buttonSelected, buttonUnselected and buttonClicked.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using DG.Tweening;
using EasyEditor;

/// <summary>
/// Serializable UnityEvent subclasses so the events can be shown and wired in the Inspector.
/// </summary>
[Serializable]
public class MenuActivatedEvent : UnityEvent { }

[Serializable]
public class MenuDeactivatedEvent : UnityEvent { }

public class MenuButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the field name onClick now that the
    /// field is stored as m_OnClick.
    /// </summary>
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    [HideInInspector]
    public MenuController menuCtrl;
    [HideInInspector]
    public int buttonIndex;
    public bool canBeUsed = true;

    [BeginHorizontal]
    public TextMesh txt;
    public Text text;
    [EndHorizontal]
    public TMPro.TextMeshProUGUI textPro;
    public bool overrideColors = false;

    [Visibility("overrideColors", true), BeginHorizontal]
    public Color unselectedColor;
    [Visibility("overrideColors", true), EndHorizontal]
    public Color selectedColor;

    public Transform scaleToTransform;
    /// <summary>
    /// Nullable so that a scale not yet captured is distinct from a real scale. It is set in Awake
    /// or the first OnEnable, then reused as the rest size.
    /// </summary>
    protected Vector3? originalSize = null;

    Image mImage;
    Sprite originalSprite;
    public Sprite hoverSprite;

    /// <summary>
    /// The last gate before onClick. Nothing fires while a dialog is open, or if the object is
    /// inactive in the hierarchy, the button is disabled, there is no controller, the controller's
    /// camera move has not ended, or the controller is inactive.
    /// </summary>
    protected virtual void Press()
	{
        if(DialogManager.inDialog)
            return;
	
		if(!gameObject.activeInHierarchy
		|| !canBeUsed
		|| !menuCtrl
		|| !menuCtrl.cameraMovementEnded)
			return;

		if(!menuCtrl.active)
			return;

        onClick.Invoke();
	}
	
	/// <summary>
	/// On re-enable, snaps back to the captured size so a button disabled mid-tween (for example at
	/// 1.2x) does not reappear enlarged. If Awake captured nothing, as with MenuButtonOptions,
	/// whose Awake does not call this one, the current scale is taken here.
	/// </summary>
	public void OnEnable()
	{
        if(scaleToTransform == null)
            scaleToTransform = transform;

        if (originalSize.HasValue)
        {
            scaleToTransform.localScale = originalSize.Value;
        }
        else
        {
            originalSize = scaleToTransform.localScale;
        }
    }

    [HideInInspector]
    public float lastTimeButtonClicked;

    /// <summary>
    /// Caches the Image and its sprite for hover swapping, records the rest scale, and seeds
    /// lastTimeButtonClicked so the 0.25 s click check starts from load.
    /// </summary>
    public virtual void Awake()
    {
        if (scaleToTransform == null)
            scaleToTransform = transform;

        mImage = gameObject.GetComponent<Image>();
        if(mImage)
            originalSprite = mImage.sprite;

        originalSize = scaleToTransform.localScale;

        lastTimeButtonClicked = Time.realtimeSinceStartup;

        // Text lookup stops at the first hit, in this order: Text on this object, TextMeshProUGUI
        // on it, then Text and TextMeshProUGUI in children. Fields already assigned are left
        // alone, and txt is never searched for.
        if(text == null && textPro == null)
            text = GetComponent<Text>();

        if(textPro == null && text == null)
            textPro = GetComponent<TMPro.TextMeshProUGUI>();

        if(text == null && textPro == null)
            text = GetComponentInChildren<Text>();

        if(textPro == null && text == null)
            textPro = GetComponentInChildren<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// The sprite swap happens even while the controller reports typing, but the sound, scaling and
    /// colour change do not.
    /// </summary>
    public virtual void buttonSelected()
	{
        if(!canBeUsed)
            return;

        if (mImage && hoverSprite)
        {
            mImage.sprite = hoverSprite;
        }

        if(menuCtrl != null && menuCtrl.IFTyping())
            return;

		// The hover sound plays when there is no desired camera position, or when the main camera
		// is within 1.4 units of it. In both cases it plays only if this button is not already the
		// current selection.
		if(menuCtrl != null && menuCtrl.DesiredCameraPos == null
		|| Camera.main != null && menuCtrl != null && menuCtrl.DesiredCameraPos != null && Get.DistanceTo(Camera.main.transform.position, menuCtrl.DesiredCameraPos.position) < 1.4f)
		{
			if(menuCtrl.currentSelected != this)
			{
                FMODManager.instance.Hover();
            }
        }

		if(menuCtrl && menuCtrl.currentSelected != this)
		{
			// Only a newly selected button moves the selector and scales up, so repeated calls do
			// not restart the tween. DOKill stops any running scale tween first, and the true in
			// SetUpdate makes the tween ignore Time.timeScale, so it also plays while paused.
			menuCtrl.moveSelector(this);

            if (scaleToTransform != null)
            {
                if (originalSize.HasValue)
                {
                    scaleToTransform.DOKill();
                    scaleToTransform.DOScale(originalSize.Value * 1.2f, 0.2f).SetEase(Ease.InOutExpo).SetUpdate(UpdateType.Late, true);
                }
            }
        }

        goSelectedColor();
    }

    public virtual void buttonUnselected()
    {
        if (mImage && hoverSprite)
        {
            mImage.sprite = originalSprite;
        }

        if (scaleToTransform != null)
        {
            // The tween back to originalSize starts only when the current scale differs from it.
            if (scaleToTransform.localScale != originalSize)
            {
                if (originalSize.HasValue)
                {
                    scaleToTransform.DOKill();
                    scaleToTransform.DOScale(originalSize.Value, 0.2f).SetEase(Ease.InOutExpo).SetUpdate(UpdateType.Normal, true);
                }
            }
        }

        goUnselectedColor();
    }

    /// <summary>
    /// Skips colouring when another button is the controller's current selection; with no
    /// controller it always colours. overrideColors picks this button's own colours instead of the
    /// controller's.
    /// </summary>
    public virtual void goSelectedColor()
    {
        if(menuCtrl && menuCtrl.currentSelected != this)
            return;

        Color c = selectedColor;
        if(!overrideColors && menuCtrl)
            c = menuCtrl.selectedColor;

        if(txt)
            txt.color = c;
        if(text)
            text.color = c;
        if(textPro)
            textPro.color = c;
    }

    /// <summary>
    /// Mirrors goSelectedColor: a button that is still the controller's current selection keeps its
    /// selected colour.
    /// </summary>
    public virtual void goUnselectedColor()
    {
        if (menuCtrl && menuCtrl.currentSelected == this)
            return;

        Color c = unselectedColor;
        if (!overrideColors && menuCtrl)
            c = menuCtrl.unselectedColor;

        if (txt)
            txt.color = c;
        if (text)
            text.color = c;
        if (textPro)
            textPro.color = c;
    }

    public virtual void buttonClicked()
    {
		// The 0.25 s check against lastTimeButtonClicked rejects rapid repeats. The timestamp is
		// updated before Press, so another click within 0.25 s fails here.
		if(!canBeUsed
        || !menuCtrl
		|| !menuCtrl.active
        || !menuCtrl.cameraMovementEnded
        || !Get.PauseIndependentIntervalElapsedSince(lastTimeButtonClicked, 0.25f))
            return;

        if(DialogManager.inDialog)
            return;

        if(menuCtrl != null && menuCtrl.IFTyping())
            return;

        lastTimeButtonClicked = Time.realtimeSinceStartup;
        FMODManager.instance.Click();
        Press();

        if (scaleToTransform != null && originalSize.HasValue)
        {
            scaleToTransform.DOKill();
            ResetScale();
            // The shake strength is half the rest x scale, for example 0.5 at scale 1, lasting 0.3
            // s with 10 vibrations. ResetScale runs both before and after the shake, so it starts
            // and ends at the selected or rest size.
            scaleToTransform.DOShakeScale(originalSize.Value.x * 0.5f, 0.3f, 10, 90, true).SetUpdate(UpdateType.Late, true).OnComplete(ResetScale);
        }
    }

    /// <summary>
    /// Sets the scale directly, without a tween. It uses 1.2x originalSize while this button is the
    /// active controller's selection, and originalSize otherwise.
    /// </summary>
    protected void ResetScale()
    {
        if (scaleToTransform != null && originalSize.HasValue)
        {
            if (menuCtrl && menuCtrl.active && menuCtrl.currentSelected == this)
            {
                scaleToTransform.transform.localScale = originalSize.Value * 1.2f; 
            }
            else
            {
                scaleToTransform.transform.localScale = originalSize.Value;
            }
        }
    }

	/// <summary>
	/// buttonSelected runs while the controller still holds the previous selection, which lets it
	/// detect the change; only afterwards does this button become the controller's current
	/// selection and index.
	/// </summary>
	void OnMouseEnter()
	{
        if(!canBeUsed
        || !menuCtrl
        || !menuCtrl.mouseActive
        || !menuCtrl.active
        || !menuCtrl.cameraMovementEnded)
            return;

        buttonSelected();
		if(menuCtrl)
		{
			menuCtrl.currentMenuIndex = buttonIndex;
			menuCtrl.currentSelected = this;
        }
	}

    void OnMouseDown()
    {
        if(!canBeUsed
        || !menuCtrl
        || !menuCtrl.mouseActive
        || !menuCtrl.active
        || !menuCtrl.cameraMovementEnded
        || !Get.PauseIndependentIntervalElapsedSince(lastTimeButtonClicked, 0.25f))
            return;

        buttonClicked();
    }

    /// <summary>
    /// Pointer handlers for EventSystem input, forwarding into the OnMouse methods used for
    /// collider-based mouse input.
    /// </summary>
    public void OnPointerEnter (PointerEventData eventData)
    {
        if(!canBeUsed
        || !menuCtrl
        || !menuCtrl.mouseActive
        || !menuCtrl.active
        || !menuCtrl.cameraMovementEnded)
            return;

        OnMouseEnter();        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!canBeUsed
        || !menuCtrl
        || !menuCtrl.mouseActive
        || !menuCtrl.active
        || !menuCtrl.cameraMovementEnded
        || !Get.PauseIndependentIntervalElapsedSince(lastTimeButtonClicked, 0.25f))
            return;

        OnMouseDown();
    }
}
