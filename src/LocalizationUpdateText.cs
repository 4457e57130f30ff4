/*
 * Keeps a UI label translated. Each instance adds itself to a static list on Awake and removes
 * itself on destroy, so TranslateAll can refresh every live label at once. The untranslated source
 * text is kept in originalString; if none was set, it is taken from the label's own text.
 * DoTranslate passes it through LocalizationManager.DoTranslate and writes the result to whichever
 * text component is present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a label translated: its original text holds {KEY}s that LocalizationManager replaces, and
/// a {0} in the translation is filled with the variable.
/// </summary>
public class LocalizationUpdateText : MonoBehaviour
{
    /// <summary>
    /// A single list shared by all instances, holding every label that has run Awake and not yet
    /// been destroyed.
    /// </summary>
    static readonly List<LocalizationUpdateText> allTexts = new List<LocalizationUpdateText>();

    public string originalString;
    public string variable;

    TMPro.TextMeshProUGUI textPro;
    Text uiText;

    public string text
    {
        get { return originalString; }
        set
        {
            // Setting the text re-translates at once, so callers never see the raw keys.
            originalString = value;
            DoTranslate();
        }
    }

    void Awake()
    {
        textPro = GetComponent<TMPro.TextMeshProUGUI>();
        uiText = GetComponent<Text>();
        // Awake runs before the first OnEnable, so the source text is captured before the first
        // translation overwrites the component's text.
        if (string.IsNullOrEmpty(originalString))
            originalString = textPro != null ? textPro.text : uiText != null ? uiText.text : string.Empty;
        allTexts.Add(this);
    }

    void OnEnable()
    {
        DoTranslate();
    }

    void OnDestroy()
    {
        allTexts.Remove(this);
    }

    public void DoTranslate()
    {
        string translated = LocalizationManager.DoTranslate(originalString);
        // For example, the translation "Score: {0}" with variable "120" becomes "Score: 120". A
        // null variable leaves {0} in place.
        if (translated != null && variable != null)
            translated = translated.Replace("{0}", variable);
        if (textPro != null)
            textPro.text = translated;
        if (uiText != null)
            uiText.text = translated;
    }

    public static void TranslateAll()
    {
        allTexts.RemoveNullEntries();
        // The loop runs over a copy, so the list can change while labels are being refreshed.
        foreach (LocalizationUpdateText updateText in allTexts.ToArray())
            updateText.DoTranslate();
    }
}
