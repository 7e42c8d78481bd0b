/*
 * Runs an NPC conversation in a window. ConfigureDialog stores the screen position, the pause and
 * deactivation settings, and the target that supplies each line. ShowWindow then runs Do, which
 * places the box and loops, showing one line at a time until the target says the talk is over.
 * Finish closes any open line, undoes the base window state and then tells the target the
 * interface closed.
 */
using System.Collections;
using UnityEngine;

public class GameUIWindow_Dialog : GameUIWindow
{
	public	DialogManager	dialogManager;
	public	float			topYPos;
	public	float			midYPos;
	public	float			botYPos;

	private	IAgentNPCDialogResultTarget	npcDialogTarget;
	/// <summary>
	/// True from the moment Do has placed the box until Finish runs; it makes Finish a no-op when
	/// nothing is running.
	/// </summary>
	private	bool						_doing;
	private	bool						_deactivateOtherWindows	= true;
	private	TutorialEntityDialogPos		_position				= TutorialEntityDialogPos.Bottom;
	private	bool						_pausesGame				= true;

	public override bool deactivateOtherWindows
	{
		get { return _deactivateOtherWindows; }
	}

	public override bool pauseGame
	{
		get { return _pausesGame; }
	}

	public void ConfigureDialog( IAgentNPCDialogResultTarget dialogTarget, TutorialEntityDialogPos position, bool newDeactivateOtherWindows, bool newPausesGame )
	{
		// Finishing first notifies the previous target before it is replaced by the new one.
		if( _doing ){
			Finish();
		}
		_deactivateOtherWindows	= newDeactivateOtherWindows;
		_pausesGame				= newPausesGame;
		_position				= position;
		npcDialogTarget			= dialogTarget;
	}

	public override void ShowWindow()
	{
		if( _doing ){
			Finish();
		}
		base.ShowWindow();
	}

	protected override IEnumerator Do()
	{
		Begin();
		switch( _position ){
		case TutorialEntityDialogPos.Bottom:
			// Begin has just reset the position to y 0, so each offset is applied from there along
			// the window's own axes.
			transform.Translate( 0f, botYPos, 0f, Space.Self );
			break;
		case TutorialEntityDialogPos.Top:
			transform.Translate( 0f, topYPos, 0f, Space.Self );
			break;
		case TutorialEntityDialogPos.Middle:
			transform.Translate( 0f, midYPos, 0f, Space.Self );
			break;
		}
		_doing = true;
		while( true ){
			dialogManager.Dialog( npcDialogTarget.GetPortraitName(), npcDialogTarget.GetPortraitResourceLocation(), false, npcDialogTarget.GetDialogString() );
			// WaitForEndOfFrame keeps ticking while Time.timeScale is 0, so this wait also works
			// in dialogs that pause the game.
			while( dialogManager.DoingDialog() ){
				yield return new WaitForEndOfFrame();
			}
			if( !npcDialogTarget.WillConversationContinue() ){
				npcDialogTarget.OnDialogInterfaceWillClose();
				break;
			}
			npcDialogTarget.ContinueToNextConversationPart();
		}
		Finish();
	}

	public override void Finish()
	{
		if( !_doing )
			return;

		_doing = false;
		Stage.instance.playerCameraGroup.cameraController = null;
		if( dialogManager.DoingDialog() ){
			dialogManager.CloseBtnTapped(null);
		}
		base.Finish();
		// Called after base.Finish, so the target hears of the close once the window state has
		// been undone.
		npcDialogTarget.OnDialogInterfaceClosed();
	}
}
