/*
 * Runs the phone's settings window. Display shows the stored music, sound and camera-tilt
 * preferences, with 1 used for any missing key. Each toggle handler saves its new state to
 * PlayerPrefs right away and tells the affected system.
 */
using UnityEngine;

/// <summary>
/// SettingsManager is used to bring up the settings menu.
/// </summary>
public class KeitaiSubWindow_SettingsManager : MonoBehaviour
{
	public UIPanel EZGUIPanel;
	public UIStateToggleBtn musicButton;
	public UIStateToggleBtn soundButton;

	public UIStateToggleBtn camTiltButton;
	
	public void Display(GameUIWindow_KeitaiHomeManager callback)
	{
		// A stored preference is used only if its key exists; otherwise the toggle shows state 1.
		int musicPref = 1;
		int soundPref = 1;
		int camTiltPref = 1;

		if (PlayerPrefs.HasKey("BGMusic")) {
			musicPref = PlayerPrefs.GetInt("BGMusic");
		}

		if (PlayerPrefs.HasKey("SoundFX")) {
			soundPref = PlayerPrefs.GetInt("SoundFX");
		}

		if (PlayerPrefs.HasKey("CameraTilt")) {
			camTiltPref = PlayerPrefs.GetInt("CameraTilt");
		}

		musicButton.SetToggleState(musicPref, true);
		soundButton.SetToggleState(soundPref, true);
		camTiltButton.SetToggleState(camTiltPref, true);

		// State 0 is labelled Normal and any other state Inverted; the word is inserted into the
		// localized option text.
		camTiltButton.Text = string.Format(Language.Get("OptionCameraTilt", "MyPageUI"), camTiltButton.StateNum == 0 ? Language.Get("Normal", "CommonStrings") : Language.Get("Inverted", "CommonStrings"));
	}
	
	public void SaveAndQuitButtonTapped(object sender)
	{
		if (Stage.instance.isTutorial == true )
		{
			AudioManager.OneShot("GUIWarning");
			return;
		}

		AudioManager.OneShot("GUIButtonPress");
		EZGUIPanel.Dismiss();
		GameUI.instance.ShowSaveAndQuitConfirmationDialog(false);
	}
	
	public void RetireButtonTapped(object sender)
	{
		if (Stage.instance.isTutorial == true )
		{
			AudioManager.OneShot("GUIWarning");
			return;
		}

		AudioManager.OneShot("GUIButtonPress");
		EZGUIPanel.Dismiss();
		GameUI.instance.ShowRetireConfirmationDialog();
	}
	
	public void CloseButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		EZGUIPanel.Dismiss();
	}

	//UIStateToggleBtn method
	public void CamTiltSwitched(object sender) {
		AudioManager.OneShot("GUIListSelect");
		int newState = camTiltButton.StateNum;
		PlayerPrefs.SetInt("CameraTilt", newState);
		PlayerPrefs.Save();

		camTiltButton.Text = string.Format(Language.Get("OptionCameraTilt", "MyPageUI"), camTiltButton.StateNum == 0 ? Language.Get("Normal", "CommonStrings") : Language.Get("Inverted", "CommonStrings"));

		if (StageManager.instance != null && StageManager.instance.playerCameras != null) {
			
			if (StageManager.instance.playerCameras.GetType() == typeof(PlayerGameCamerasOrbitCam)) {
				((PlayerGameCamerasOrbitCam)StageManager.instance.playerCameras).invertY = camTiltButton.StateNum == 1;
			}
		}
	}
	
	//UIStateToggleBtn method
	public void MusicSwitched(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		int newState = musicButton.StateNum;
		PlayerPrefs.SetInt("BGMusic", newState);
		PlayerPrefs.Save();

		// The music manager is told only after the new value has been saved.
		MusicManager.instance.OnMusicPreferencesChanged();
	}
	
	//UIStateToggleBtn method
	public void SoundSwitched(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		int newState = soundButton.StateNum;
		PlayerPrefs.SetInt("SoundFX", newState);
		PlayerPrefs.Save();
		
		AudioManager.instance.OnSoundPreferencesChanged();
	}
}
