/*
 * Handles the buttons of the phone's save-and-quit window. The save and retire actions are refused
 * with a warning sound during the tutorial; otherwise they close this panel and open the matching
 * confirmation dialog.
 */
using UnityEngine;

/// <summary>
/// KeitaiSubWindow_SaveManager is used to bring up the save and quit menu.
/// </summary>
public class KeitaiSubWindow_SaveManager : MonoBehaviour
{
	public UIPanel EZGUIPanel;
	
	public void Display(GameUIWindow_KeitaiHomeManager callback)
	{
	
	}
	
	public void SaveAndQuitButtonTapped(object sender)
	{
		// During the tutorial, the panel stays open and no dialog is shown.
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

		// The panel is dismissed before the confirmation dialog is requested.
		AudioManager.OneShot("GUIButtonPress");
		EZGUIPanel.Dismiss();
		GameUI.instance.ShowRetireConfirmationDialog();
	}
	
	public void CloseButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		EZGUIPanel.Dismiss();
	}
}
