/*
 * Runs the pause menu. It opens only after the player has left its spawner; Display then wires
 * each of the four buttons that is present to its handler by method name. Save writes the game and
 * shows a one-button notice. Save-and-quit and retire hand off to GameUI confirmation dialogs, and
 * Continue closes the menu.
 */
using UnityEngine;
using System.Collections;

public class GameUIWindow_Pause : GameUIWindow 
{
	public UIPanel EZGUIPanel;
	
	private GameUI gameUI;
	
	public UIButton button1_Save;
	public UIButton button2_SaveAndQuit;
	public UIButton button3_Retire;
	public UIButton button4_Continue;
	
	protected override IEnumerator Do() 
	{
		if(Stage.instance.playerAgent == null || !Stage.instance.playerAgent.wasReleasedFromSpawner)
		{
			yield break;
		}
				
		base.Begin();

		Stage.instance.playerCameraGroup.cameraController = null;

		EZGUIPanel.BringIn();
		
		Display();
	}
	
	public override void Finish() 
	{
		if (EZGUIPanel.gameObject.activeSelf) {
			EZGUIPanel.Dismiss();
		}
		
		base.Finish();
	}
		
	// Wire the buttons to their handlers
	private void Display() 
	{
		// Any button left unassigned is skipped, so the menu works with any subset of the four.
		if(button1_Save != null)
		{
			button1_Save.scriptWithMethodToInvoke = this;
			button1_Save.methodToInvoke = "SaveTapped";
		}
		
		if(button2_SaveAndQuit != null)
		{
			button2_SaveAndQuit.scriptWithMethodToInvoke = this;
			button2_SaveAndQuit.methodToInvoke = "SaveAndQuitTapped";
		}
		
		if(button3_Retire != null)
		{
			button3_Retire.scriptWithMethodToInvoke = this;
			button3_Retire.methodToInvoke = "RetireTapped";
		}
		
		if(button4_Continue != null)
		{
			button4_Continue.scriptWithMethodToInvoke = this;
			button4_Continue.methodToInvoke = "ContinueTapped";
		}
	}
	
	public void SaveTapped(object sender)
	{		
		AudioManager.OneShot("GUIListSelect");
		
		Stage.instance.SaveGame();
		
		// The saved notice runs as a coroutine started on this window. The pause menu is not
		// finished here, so it stays open behind the notice.
		StartCoroutine(GameUI.instance.rfmDialogBox.DoDialog(0, Language.Get("PauseMenuSavedDlgTitle", "InGameGUI"), Language.Get("PauseMenuSavedDlgMsg", "InGameGUI"), new string[]{ Language.Get("Ok", "CommonStrings")}, null, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
	}
	
	public void SaveAndQuitTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		
		GameUI.instance.ShowSaveAndQuitConfirmationDialog(false);
	}
	
	public void RetireTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		
		
		GameUI.instance.ShowRetireConfirmationDialog();
	}	
	
	public void ContinueTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		
		Finish ();
	}

}
