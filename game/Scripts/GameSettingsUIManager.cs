/*
 * Copies the settings toggles to and from PlayerPrefs. Start loads each stored value into its
 * button, and UpdatePreferences writes every button's state back, saves, and tells the music and
 * sound managers to reload. Most keys store the button state as it is, but the operate-type key is
 * stored inverted. The joystick button is shown only while UseAnnexedGameUI is 0.
 */
using UnityEngine;

public class GameSettingsUIManager : MonoBehaviour
{
	public UIStateToggleBtn musicBtn;
	public UIStateToggleBtn soundBtn;
	public UIStateToggleBtn vibrateBtn;
	public UIStateToggleBtn joystickBtn;
	public UIStateToggleBtn shadowsBtn;
	public UIStateToggleBtn cameraTiltBtn;
	public UIStateToggleBtn operateTypeBtn;

	void Start()
	{
		musicBtn.SetToggleState(PlayerPrefs.GetInt("BGMusic", 1), true);
		soundBtn.SetToggleState(PlayerPrefs.GetInt("SoundFX", 1), true);
		vibrateBtn.SetToggleState(PlayerPrefs.GetInt("VibrateFX", 1), true);
		shadowsBtn.SetToggleState(PlayerPrefs.GetInt("ShadowsEnabled", 1), true);
		joystickBtn.SetToggleState(PlayerPrefs.GetInt("JoystickOnRight", 0), true);
		cameraTiltBtn.SetToggleState(PlayerPrefs.GetInt("CameraTilt", 0), true);
		// True when the pref is 0: pref 0 gives button state 1, and pref 1 gives state 0.
		bool useAnnexedGameUI = (PlayerPrefs.GetInt("UseAnnexedGameUI", 0) == 0);
		operateTypeBtn.SetToggleState((useAnnexedGameUI) ? 1 : 0, true);

		joystickBtn.gameObject.SetActive(PlayerPrefs.GetInt("UseAnnexedGameUI", 0) == 0);
	}

	public void UpdatePreferences(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		PlayerPrefs.SetInt("BGMusic", musicBtn.StateNum);
		PlayerPrefs.SetInt("SoundFX", soundBtn.StateNum);
		PlayerPrefs.SetInt("VibrateFX", vibrateBtn.StateNum);
		PlayerPrefs.SetInt("JoystickOnRight", joystickBtn.StateNum);
		PlayerPrefs.SetInt("ShadowsEnabled", shadowsBtn.StateNum);
		PlayerPrefs.SetInt("CameraTilt", cameraTiltBtn.StateNum);
		// Inverse of the mapping in Start, so a state survives a save and reload: state 1 writes 0
		// and state 0 writes 1.
		PlayerPrefs.SetInt("UseAnnexedGameUI", (operateTypeBtn.StateNum == 0) ? 1 : 0);

		// when using annexed UI, the joystick is not used
		bool useAnnexedGameUI = (PlayerPrefs.GetInt("UseAnnexedGameUI", 0) == 0);
		joystickBtn.gameObject.SetActive(useAnnexedGameUI);

		PlayerPrefs.Save();
		MusicManager.instance.OnMusicPreferencesChanged();
		AudioManager.instance.OnSoundPreferencesChanged();
	}
}
