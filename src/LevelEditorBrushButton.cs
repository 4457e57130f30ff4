/*
 * Brush palette buttons: a click hands the button's brush, brush type and oriented flag to
 * LevelEditor.instance, then restyles every registered button so the chosen one stands out.
 * Buttons join a shared static list while enabled and leave it when disabled, and a default button
 * selects itself 0.1 seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Rotorz.Tile;
using System.Collections.Generic;

public class LevelEditorBrushButton : MonoBehaviour {

    [HideInInspector]
    public Button mButton;
    public Image mImage;
    public Brush mBrush;
    public BrushTypes mType;
    public bool isOriented;
    public bool isDefault;
    public static List<LevelEditorBrushButton> brushesButton = new List<LevelEditorBrushButton>();

    // Use this for initialization
    void Start ()
    {
        mButton = GetComponent<Button>();
        mImage = mButton.transform.GetChild(0).gameObject.GetComponentInChildren<Image>();
        mButton.onClick.AddListener(SetBrush);
        if (isDefault) Invoke("SetBrush", 0.1f);
    }

    void OnEnable()
    {
        if(!brushesButton.Contains(this))
            brushesButton.Add(this);
    }

    void OnDisable()
    {
        if (brushesButton.Contains(this))
            brushesButton.Remove(this);
    }

    public static void UpdateColors(Brush dBrush)
    {
        for (int i = 0; i < brushesButton.Count; i++)
        {
            // The matching button grows to 1.1 scale with a white image; the rest go back to scale
            // 1 with grey images.
            brushesButton[i].transform.localScale = brushesButton[i].mBrush != dBrush ? Vector3.one : Vector3.one * 1.1f;
            if (brushesButton[i].mImage != null)
                brushesButton[i].mImage.color = brushesButton[i].mBrush != dBrush ? Color.grey : Color.white;
        }
    }

    public void SetBrush()
    {
        LevelEditor.instance.SetBrush(mBrush, mType, isOriented);
        UpdateColors(mBrush);
    }
}
