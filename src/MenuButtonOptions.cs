/*
 * A menu option that cycles an integer from 0 to maximumValue. While it is selected, horizontal
 * input steps the value up or down with wrap-around. The label shows prefix followed by either the
 * textPerValue entry or the number, and every change invokes onClick. When name is set, the
 * starting value is read from SaveManager under that key. Awake replaces the base Awake without
 * calling it, so no Image or text lookup happens here and originalSize is taken in OnEnable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class MenuButtonOptions : MenuButton {

	public int defaultValue;
	public int maximumValue;
	public int currentValue;

	public string name;
	public string prefix;
    public string[] textPerValue;
    private float lastHmovement;
    public bool acceptMouseClick = false;

    public GameObject leftArrow;
    public GameObject rightArrow;

    private LocalizationUpdateText localizationTextUpdate;

    public override void Awake()
    {
        localizationTextUpdate = GetComponentInChildren<LocalizationUpdateText>();
        SetDefaultValue();
        lastHmovement = Time.time;
    }

    /// <summary>
    /// With a name, loads the stored int, passing defaultValue as the fallback. Otherwise it
    /// re-applies the Inspector currentValue so the label and listeners are updated.
    /// </summary>
    public void SetDefaultValue()
    {
        if (!string.IsNullOrEmpty(name))
        {
			int load = SaveManager.GetInt(name, defaultValue);
            ChangeValue(load);
        }
        else
        {
            ChangeValue(currentValue);
        }
    }

	/// <summary>
	/// Out-of-range values wrap: with maximumValue 3, 4 becomes 0 and -1 becomes 3. onClick fires
	/// on every accepted change, including the one made from Awake. Nothing changes while the
	/// controller reports typing.
	/// </summary>
	public void ChangeValue(int newValue)
	{
		if(menuCtrl != null && menuCtrl.IFTyping())
            return;

        if (newValue > maximumValue)
            newValue = 0;
        if (newValue < 0)
        {
            newValue = maximumValue;
        }

		currentValue = newValue;

		UpdateDisplayText();

		onClick.Invoke();
	}

    public void UpdateDisplayText()
    {
        string newString = prefix + currentValue;

        // Falls back to the number when textPerValue has no entry for it. With prefix "Vol ",
        // value 5 and three entries, the label is "Vol 5".
        if(currentValue < textPerValue.Length)
        {
            newString = prefix + textPerValue[currentValue];
        }

        if (text)
            text.text = newString;
        if (textPro)
            textPro.text = newString;

        // The built string becomes the localization component's source text before DoTranslate is
        // called.
        if (localizationTextUpdate != null)
        {
            localizationTextUpdate.originalString = newString;
            localizationTextUpdate.DoTranslate();
        }
    }

    public void Update()
    {
        if(menuCtrl != null && menuCtrl.IFTyping())
            return;

        // Only the controller's current selection reads the stick. Beyond ±0.65 the value steps
        // once per 0.22 s, timed from lastHmovement using Time.time, and the controller's
        // lastTimeMovedMenu is stamped.
        if (menuCtrl && menuCtrl.currentSelected == this)
        {
            float axis = GameManager.instance.GetAxisHorizontalAllPlayers();
            if (axis > 0.65f
                && Get.IntervalElapsedSince(lastHmovement, 0.22f))
            {
                ChangeValue(currentValue + 1);
                if(menuCtrl != null)
						menuCtrl.lastTimeMovedMenu = Time.realtimeSinceStartup;
                FMODManager.instance.Click();

                if (scaleToTransform != null && originalSize.HasValue)
                {
                    scaleToTransform.DOKill();
                    ResetScale();
                    scaleToTransform.DOShakeScale(originalSize.Value.x * 0.5f, 0.3f, 10, 90, true).SetUpdate(UpdateType.Late, true).OnComplete(ResetScale);
                }

                lastHmovement = Time.time;
            }
            if (axis < -0.65f
                && Get.IntervalElapsedSince(lastHmovement, 0.22f))
            {
                ChangeValue(currentValue - 1);
                FMODManager.instance.Click();

                if (scaleToTransform != null && originalSize.HasValue)
                {
                    scaleToTransform.DOKill();
                    ResetScale();
                    scaleToTransform.DOShakeScale(originalSize.Value.x * 0.5f, 0.3f, 10, 90, true).SetUpdate(UpdateType.Late, true).OnComplete(ResetScale);
                }
                if (menuCtrl != null)
						menuCtrl.lastTimeMovedMenu = Time.realtimeSinceStartup;

                lastHmovement = Time.time;
            }
        }
    }

    /// <summary>
    /// Resetting lastHmovement restarts the 0.22 s wait, so holding the stick while arriving does
    /// not step the value at once. The arrows are shown only while the option is selected.
    /// </summary>
    public override void buttonSelected()
    {
        base.buttonSelected();
        lastHmovement = Time.time;

        if (leftArrow != null)
            leftArrow.gameObject.SetActive(true);

        if (rightArrow != null)
            rightArrow.gameObject.SetActive(true);
    }

    public override void buttonUnselected()
    {
        base.buttonUnselected();
		if(leftArrow != null)
		       leftArrow.gameObject.SetActive(false);
				
        if(rightArrow != null)
		       rightArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// With acceptMouseClick, a click also advances the value. This runs after base.buttonClicked
    /// no matter what its guards decided.
    /// </summary>
    public override void buttonClicked()
    {
        base.buttonClicked();
        if (acceptMouseClick)
        {
            ChangeValue(currentValue + 1);
        }
    }
}
