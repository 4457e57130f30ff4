/*
 * Loads saved effects and music volumes into two sliders whenever the menu is enabled, then sends
 * later slider moves to FMODManager.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class OptionsMenu : MonoBehaviour
{
	public Slider sfxSlider;

	public Slider musicSlider;

	private bool ignoreChanges;

	private void Awake()
	{
		sfxSlider.onValueChanged.AddListener(ChangedVolumeSlider);
		musicSlider.onValueChanged.AddListener(ChangedVolumeSlider);
	}

	private void OnEnable()
	{
		// Set while assigning saved values so the change events they raise don't resend volumes.
		ignoreChanges = true;
		sfxSlider.value = PlayerPrefs.GetInt("sfxvolume", 10);
		musicSlider.value = PlayerPrefs.GetInt("mvolume", 10);
		ignoreChanges = false;
	}

	public void ChangedVolumeSlider(float arg0)
	{
		if (!ignoreChanges)
		{
			// Both sliders are read whichever moved; casting truncates fractional values.
			FMODManager.instance.ForceVolumes((int)sfxSlider.value, (int)musicSlider.value);
		}
	}

	public void CloseMenu()
	{
		base.gameObject.SetActive(false);
	}
}
