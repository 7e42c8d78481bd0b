/*
 * Drives the game-over screen. Do shows the middle panel, waits 3.3 real seconds, then brings in
 * the tip and the buttons and fills in the continue button's label. A continue costs a continue
 * ticket, or else one terra, unless the stage is a tutorial or is free to continue. If the player
 * has neither, they are sent to a panel of real-money terra purchases. Continue and Finish clear
 * the camera controller and raise UI events for listeners; Quit defers to listeners and then to a
 * confirmation dialog.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUIWindow_GameOver : GameUIWindow
{
	public	UIPanel					panelMid;
	public	UIPanel					panelTipView;
	public	UIPanel					panelGameButtons;
	public	UIPanel					panelTerraButtons;
	public	UIButton[]				terraButtons;
	public	UIButton				terraContinueButton;
	public	UIButton				retireButton;
	public	GameOverRandomTipView	tipView;

	/// <summary>
	/// Set through ConfigureDialog before the window shows; Unity does not serialize it, so it
	/// starts false on load.
	/// </summary>
	[NonSerialized]
	private	bool					_hideContinueBtn;

	/// <summary>
	/// The retire button's original local position, recorded the first time the button is centred
	/// so it can be moved back; null until then.
	/// </summary>
	private	Vector3?				_retireHomePosition;

	public void ConfigureDialog( bool hideContinueBtn )
	{
		_hideContinueBtn = hideContinueBtn;
	}

	protected override IEnumerator Do()
	{
		Begin();
		tipView.GetNewTip();
		panelMid.BringIn();
		// Real time, because Begin has set Time.timeScale to 0.
		yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(3.3f) );
		panelTipView.BringIn();
		panelGameButtons.BringIn();
		UpdateButtonDisplays();
		EntityEventListener.DistributeEvent( RFMNotifications.OnUIShown, HUDElements.GameOverWindow.ToString() );
	}

	void UpdateButtonDisplays()
	{
		// With continuing hidden, the retire button is moved to x 0 to stand alone.
		if( _hideContinueBtn ){
			terraContinueButton.gameObject.SetActive(false);
			retireButton.gameObject.SetActive(true);
			Vector3 retirePosition = retireButton.gameObject.transform.localPosition;
			if( !_retireHomePosition.HasValue ){
				_retireHomePosition = retirePosition;
			}
			retirePosition.x = 0f;
			retireButton.gameObject.transform.localPosition = retirePosition;
		}
		else{
			terraContinueButton.gameObject.SetActive(true);
			if( _retireHomePosition.HasValue ){
				retireButton.gameObject.transform.localPosition = _retireHomePosition.Value;
			}
			StageData stageData	= Stage.instance.GetStageData();
			// Same free-continue rule as GameOver_Continue; the two must agree, or the label will
			// not match what a tap does.
			bool continueCosts	= true;
			if( Stage.instance.isTutorial ){
				continueCosts = false;
			}
			else if( stageData != null && stageData.freeToContinue ){
				continueCosts = false;
			}
			string ticketName	= PlayerData.instance.equipment.GetTicketNameString(TicketType.GameContinue);
			int ticketCount		= PlayerData.instance.equipment.GetNumberOfItemByIKey(ticketName);
			if( !continueCosts ){
				terraContinueButton.Text = Language.Get("FreeToContinue", "CommonStrings");
				if( Stage.instance.isTutorial ){
					// In a tutorial retiring is disabled, so continuing is the only choice.
					retireButton.controlIsEnabled = false;
				}
			}
			else if( ticketCount > 0 ){
				terraContinueButton.Text = string.Format( Language.Get("GameOverContinueTicketCost", "InGameGUI"), ticketCount );
			}
			else{
				string priceTag = string.Format( Language.Get("TerraPriceTag", "CommonStrings"), 1 );
				// Example: terra 5 with 2 spent this stage but not yet saved shows 3 available
				// against a price of 1.
				terraContinueButton.Text = string.Format( Language.Get("GameOverContinueNowCost", "InGameGUI"), priceTag, PlayerData.instance.terra - Stage.instance.terraConsumedButNotYetSaved );
			}
			if( terraButtons != null ){
				string buttonFormat			= Language.Get("InGameTerraBtnFormat", "ShopUI");
				string bonusButtonFormat	= Language.Get("InGameTerraBonusBtnFormat", "ShopUI");
				// One label per real-money product; products with a bonus use the bonus format.
				string[] buttonTexts		= new string[ShopDataManager.realMoneyProductIdentifiers.Length];
				for( int i = 0; i < buttonTexts.Length; i++ ){
					if( ShopDataManager.realMoneyProductTerraBonus[i] > 0 ){
						buttonTexts[i] = string.Format( bonusButtonFormat, ShopDataManager.realMoneyProductTerraAmounts[i], ShopDataManager.realMoneyProductTerraBonus[i] );
					}
					else{
						buttonTexts[i] = string.Format( buttonFormat, ShopDataManager.realMoneyProductTerraAmounts[i] );
					}
					// Products beyond the button count get a label but no button; button i is
					// wired by name to BuyTerra_i, which exists for 0 to 6.
					if( terraButtons.Length > i ){
						terraButtons[i].Text						= buttonTexts[i];
						terraButtons[i].scriptWithMethodToInvoke	= this;
						terraButtons[i].methodToInvoke				= "BuyTerra_" + i.ToString();
					}
				}
			}
		}
	}

	public override void Finish()
	{
		Stage.instance.playerCameraGroup.cameraController = null;
		panelTerraButtons.Dismiss();
		panelGameButtons.Dismiss();
		panelMid.Dismiss();
		panelTipView.Dismiss();
		base.Finish();
		EntityEventListener.DistributeEvent( RFMNotifications.OnUIClosed, HUDElements.GameOverWindow.ToString() );
	}

	void BuyTerra( int index )
	{
		if( index < 0 || index >= ShopDataManager.realMoneyProductIdentifiers.Length )
			return;

		string productIdentifier = ShopDataManager.realMoneyProductIdentifiers[index];
		IAPManager.instance.BuyAppStoreProduct(productIdentifier);
	}

	public void BuyTerra_0( object sender )
	{
		BuyTerra(0);
	}

	public void BuyTerra_1( object sender )
	{
		BuyTerra(1);
	}

	public void BuyTerra_2( object sender )
	{
		BuyTerra(2);
	}

	public void BuyTerra_3( object sender )
	{
		BuyTerra(3);
	}

	public void BuyTerra_4( object sender )
	{
		BuyTerra(4);
	}

	public void BuyTerra_5( object sender )
	{
		BuyTerra(5);
	}

	public void BuyTerra_6( object sender )
	{
		BuyTerra(6);
	}

	/// <summary>
	/// Refreshes the labels and returns from the purchase panel to the game buttons;
	/// UpdateCurrencyText below does the same steps.
	/// </summary>
	public void BuyTerra_Cancel( object sender )
	{
		UpdateButtonDisplays();
		panelTerraButtons.Dismiss();
		panelGameButtons.BringIn();
	}

	public void UpdateCurrencyText()
	{
		UpdateButtonDisplays();
		panelTerraButtons.Dismiss();
		panelGameButtons.BringIn();
	}

	public void GameOver_Continue( object sender )
	{
		StageData stageData	= Stage.instance.GetStageData();
		bool continueCosts	= true;
		if( Stage.instance.isTutorial ){
			continueCosts = false;
		}
		else if( stageData != null && stageData.freeToContinue ){
			continueCosts = false;
		}
		if( continueCosts ){
			// A ticket is spent before terra. Terra is only counted in
			// terraConsumedButNotYetSaved: with terra 3 and 2 already counted, 1 is available and
			// the count becomes 3, so the next continue finds 0.
			int availableTerra		= PlayerData.instance.terra - Stage.instance.terraConsumedButNotYetSaved;
			string ticketName		= PlayerData.instance.equipment.GetTicketNameString(TicketType.GameContinue);
			string ticketInstanceId	= PlayerData.instance.equipment.GetTicketInstanceIdString(TicketType.GameContinue);
			int ticketCount			= PlayerData.instance.equipment.GetNumberOfItemByIKey(ticketName);
			if( ticketCount > 0 ){
				PlayerData.instance.equipment.Consume(ticketInstanceId);
			}
			else if( availableTerra >= 1 ){
				Stage.instance.terraConsumedButNotYetSaved++;
			}
			else{
				AudioManager.OneShot("GUIWarning");
				string parentalLock = PlayerData.instance.parentalLockVal;
				// The purchase panel is shown only when no parental lock value is set; either way
				// the continue is refused.
				if( string.IsNullOrEmpty(parentalLock) ){
					IAPManager.instance.FetchAppStoreProducts();
					panelTerraButtons.BringIn();
					panelGameButtons.Dismiss();
				}
				return;
			}
		}
		foreach( AgentHunter hunter in Agent.GetAllAgents(Agent.AgentType.Hunter) ){
			// Hunters get a 10-second behaviour delay after a continue; those that were out then resume.
			hunter.SetBehaviorDelay(10f);
			if( hunter.wasReleasedFromSpawner ) hunter.ActivateBehavior();
		}
		Finish();
		Stage.instance.playerCameraGroup.cameraController	= null;
		// Set directly, because Finish's RestoreTimeScale can return early and leave the game
		// paused.
		Time.timeScale										= 1f;
		Stage.instance.playerAgent.IsDead					= false;
		EntityEventListener.DistributeEvent( RFMNotifications.OnGameOverCont, string.Empty );
	}

	public void GameOver_RestartSave( object sender )
	{
	}

	public void GameOver_Quit( object sender )
	{
		// Only a call with a non-null sender asks listeners first; a true result stops here.
		if( sender != null && EntityEventListener.DistributeEvent( RFMNotifications.OnGameOverQuit, string.Empty ) )
			return;

		if( Stage.instance.isTutorial ){
			AudioManager.OneShot("GUIWarning");
			return;
		}
		GameUI.instance.ShowRetireConfirmationDialog();
	}
}
