/*
 * A colour swatch button. In Start it finds the MenuCustomizeCharacter above it and adds
 * ClickButton to onClick, so every accepted click passes gradNumber and startEnd to SetColor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class MenuButtonColors : MenuButton {

    public static MenuButtonColors currentEdit;

    public string colorID;
    public Image ColorPreview;
    private MenuCustomizeCharacter menuCustomizer;
    public int startEnd; //0 for start, 1 for end.
    public int gradNumber;

    void Start() {
        menuCustomizer = GetComponentInParent<MenuCustomizeCharacter>();
        onClick.AddListener(ClickButton);
    }

    public void ClickButton()
    {
        menuCustomizer.SetColor(gradNumber, startEnd);
    }
}
