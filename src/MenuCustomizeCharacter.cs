/*
 * Lets the player edit a character's colour scheme as start/end colour pairs for gradients 1, 2, 3
 * and 6. SetColor opens the HSV picker on one colour and suspends the MenuController on the same
 * object. Each picker change writes back into the matching field and pushes the whole set to
 * ShaderHelper as a JSON string. ClosePicker commits the last value, refreshes the swatch images
 * and returns input to the menu. CurrentToJson pulls colours back from ShaderHelper, and
 * ApplyColors saves ShaderHelper's current colours under "charcolors".
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public sealed class MenuCustomizeCharacter : MonoBehaviour
{
    public ShaderColorHelper ShaderHelper;

    /// <summary>
    /// Fetched in Start; SetColor and ClosePicker toggle its active flag, so menu navigation pauses
    /// while the picker is open.
    /// </summary>
    MenuController menuController;
    public Image ImageG6_1, ImageG6_2, ImageG3_1, ImageG3_2, ImageG2_1, ImageG2_2, ImageG1_1, ImageG1_2;
    public CanvasGroup HSVPickerGroup, ButtonsGroup;
    public ColorPicker picker;

    /// <summary>
    /// Which gradient the picker edits (1, 2, 3 or 6) and which end: 1 selects the start colour,
    /// any other value the end.
    /// </summary>
    public int currentEditingGradient;
    public int currentStartEndGradient;

    Color gradient1Color1, gradient1Color2, gradient2Color1, gradient2Color2, gradient3Color1, gradient3Color2, gradient4Color1, gradient4Color2, gradient5Color1, gradient5Color2, gradient6Color1, gradient6Color2;
    

    void Start()
    {
        picker.onValueChanged.AddListener(ChangedHSVColor);
        menuController = GetComponent<MenuController>();
    }

    void Update()
    {
        // The picker counts as open only once its group is nearly opaque, so Back or Attack during
        // the 0.1 s delay and 0.2 s fade-in does not close it.
        if (HSVPickerGroup.alpha > 0.95f)
        {
            if (GameManager.instance.GetButtonDownAllPlayers("Back") || GameManager.instance.GetButtonDownAllPlayers("Attack"))
            {
                ClosePicker();
            }
        }
    }

    //Start = 1, End = 2
    public void SetColor(int gradient, int position)
    {
        menuController.active = false;
        ButtonsGroup.DOKill();
        ButtonsGroup.DOFade(0, 0.15f);
        Debug.Log(gradient + " / " + position);
        currentEditingGradient = gradient;
        currentStartEndGradient = position;
        HSVPickerGroup.DOKill();
        HSVPickerGroup.DOFade(1f, 0.2f).SetDelay(0.1f);
        HSVPickerGroup.interactable = true;
        HSVPickerGroup.blocksRaycasts = true;
        // Loads the stored colour into the picker; any other gradient number leaves the picker's
        // previous colour.
        switch (gradient)
        {
            case 1:
                picker.CurrentColor = (position == 1 ? gradient1Color1 : gradient1Color2);
                break;
            case 2:
                picker.CurrentColor = (position == 1 ? gradient2Color1 : gradient2Color2);
                break;
            case 3:
                picker.CurrentColor = (position == 1 ? gradient3Color1 : gradient3Color2);
                break;
            case 6:
                picker.CurrentColor = (position == 1 ? gradient6Color1 : gradient6Color2);
                break;
        }
    }


    

    public void ClosePicker()
    {
        // Writes the picker's colour once more before closing, so the final value is stored even
        // if no change event followed it.
        DoPickerChangeColor();
        UpdateAllButtonColors();
        menuController.active = true;
        ButtonsGroup.DOKill();
        ButtonsGroup.DOFade(1f, 0.3f);
        HSVPickerGroup.DOKill();
        HSVPickerGroup.DOFade(0f, 0.15f);
        HSVPickerGroup.interactable = false;
        HSVPickerGroup.blocksRaycasts = false;
    }
    public void ChangedHSVColor(Color newColor)
    {
        DoPickerChangeColor();
    }

    /// <summary>
    /// Runs on every picker change as well as on close, so the character recolours live while the
    /// colour is dragged.
    /// </summary>
    void DoPickerChangeColor()
    {
        switch (currentEditingGradient)
        {
            case 1:

                if (currentStartEndGradient == 1)
                {
                    gradient1Color1 = picker.CurrentColor;
                }
                else
                {
                    gradient1Color2 = picker.CurrentColor;
                }
                break;
            case 2:

                if (currentStartEndGradient == 1)
                {
                    gradient2Color1 = picker.CurrentColor;
                }
                else
                {
                    gradient2Color2 = picker.CurrentColor;
                }
                break;
            case 3:

                if (currentStartEndGradient == 1)
                {
                    gradient3Color1 = picker.CurrentColor;
                }
                else
                {
                    gradient3Color2 = picker.CurrentColor;
                }
                break;
            case 6:
                if (currentStartEndGradient == 1)
                {
                    gradient6Color1 = picker.CurrentColor;
                }
                else
                {
                    gradient6Color2 = picker.CurrentColor;
                }
                break;

        }
        UpdateColor();
    }

    void UpdateColor()
    {
        ShaderHelper.ColorCombination = ToJSON();
        ShaderHelper.ChangeColors(false);

    }
    /// <summary>
    /// Serialises eight colours under the keys G1_1 to G6_2 as Color.ToString text; UpdateColor
    /// hands this string to ShaderHelper through ColorCombination.
    /// </summary>
    public string ToJSON()
    {

        
        JSONObject keys = new JSONObject();
        keys.AddField("G1_1", gradient1Color1.ToString());
        keys.AddField("G1_2", gradient1Color2.ToString());

        keys.AddField("G2_1", gradient2Color1.ToString());
        keys.AddField("G2_2", gradient2Color2.ToString());

        keys.AddField("G3_1", gradient3Color1.ToString());
        keys.AddField("G3_2", gradient3Color2.ToString());

        keys.AddField("G6_1", gradient6Color1.ToString());
        keys.AddField("G6_2", gradient6Color2.ToString());

        return keys.ToString();
    }
    public void UpdateAllButtonColors()
    {
        ImageG1_1.color = gradient1Color1;
        ImageG1_2.color = gradient1Color2;
    
        ImageG2_1.color = gradient2Color1;
        ImageG2_2.color = gradient2Color2;

        ImageG3_1.color = gradient3Color1;
        ImageG3_2.color = gradient3Color2;

        ImageG6_1.color = gradient6Color1;
        ImageG6_2.color = gradient6Color2;
    }

    /// <summary>
    /// Reads ShaderHelper's current colours back into the fields and refreshes both shader and
    /// swatches. This happens only when the parsed object's text is longer than five characters;
    /// otherwise the fields keep their values.
    /// </summary>
    public void CurrentToJson()
    {
        JSONObject j = Get.ColorStringToJson(ShaderHelper.CurrentToJson());
        if (j.ToString().Length > 5)
        {
            gradient1Color1 = Get.ColorFromString(j["G1_1"].str);
            gradient1Color2 = Get.ColorFromString(j["G1_2"].str);

            // Gradient 2 colours are forced to full alpha on load; the other gradients keep the
            // alpha they were read with.
            gradient2Color1 = Get.ColorFromString(j["G2_1"].str).SetAlpha(1f);
            gradient2Color2 = Get.ColorFromString(j["G2_2"].str).SetAlpha(1f);


            gradient3Color1 = Get.ColorFromString(j["G3_1"].str);
            gradient3Color2 = Get.ColorFromString(j["G3_2"].str);


            gradient6Color1 = Get.ColorFromString(j["G6_1"].str);
            gradient6Color2 = Get.ColorFromString(j["G6_2"].str);
            UpdateColor();
            UpdateAllButtonColors();

        }
    }

    /// <summary>
    /// Lets ShaderHelper choose new colours, then pulls them back so the fields and swatches match.
    /// </summary>
    public void Randomize()
    {
        ShaderHelper.Randomize();
        CurrentToJson();
    }

    /// <summary>
    /// Persists what ShaderHelper currently reports and writes the save immediately.
    /// </summary>
    public void ApplyColors()
    {
        SaveManager.SetString("charcolors", ShaderHelper.CurrentToJson().ToString());
        SaveManager.Save();
    }

}
