/*
 * Highlights one HUD or phone control for a tutorial. Configure picks the target object and glow
 * size for a HUDElements value, ShowWindow starts Do, and Do pins the target and the glow each
 * frame one unit in front of this window along Z. Finish restores the target's saved local
 * position and clears it. The doingOverlay flag guards re-entry: Configure and ShowWindow finish
 * any running overlay first, and Finish does nothing when no overlay is running. The window leaves
 * other windows active and pauses the game only when configured to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUIWindow_UIOverlayTutorial : GameUIWindow {

	public UIPanel EZGUIPanel;

	public GameObject inputBlockerGO;

	public GameObject glowSprite;

	bool _pausesGame;

	HUDElements _element;
	string _elementData;

	Vector3 originalObjAffectedLocalPos;
	Vector3 originalObjAffectedPos;
	GameObject objAffected;

	Vector3 newObjPos;

	bool doingOverlay; //Must check this before attempting to do another overlay! Else windows will get stuck in the end.

	/// <summary>
	/// True keeps inputBlockerGO inactive during the overlay. False activates it.
	/// </summary>
	bool _overlayOnly = true;

	public override bool deactivateOtherWindows {
		get { return false; }
	}
	public override bool pauseGame {
		get {
			return _pausesGame; 
		}
	}

	/// <summary>
	/// Applied as the glow's X/Y scale inside SetupToBringToFront, so every case sets it before
	/// that call.
	/// </summary>
	Vector2 glowSize = new Vector2(150f,150f);

	public void Configure(bool pausesGame, bool overlayOnly, HUDElements element, string elementData = "") {
		
		//Reconfigure if this window is already doing an overlay
		if (doingOverlay) {
			Finish ();
		}
		
		_pausesGame = pausesGame;
		_overlayOnly = overlayOnly;

		_element = element;
		_elementData = elementData;

		// An element without a case here leaves objAffected as it was. After a Finish that is
		// null, so ShowWindow then logs errors and does not start.
		switch (_element) {
		case HUDElements.Phone_ItemsButon:
			glowSize = new Vector2(400, 200);
			SetupToBringToFront(GameUI.instance.keitaiHomeManager.itemsButtonParentGO);
			break;
		case HUDElements.Phone_MissionArea:
			glowSize = new Vector2(500, 500);
			SetupToBringToFront(GameUI.instance.keitaiHomeManager.missionAreaParentGO);
			break;
		case HUDElements.Phone_SaveButton:
			glowSize = new Vector2(400, 200);
			SetupToBringToFront(GameUI.instance.keitaiHomeManager.saveButtonParentGO);
			break;
		case HUDElements.Phone_SettingsButton:
			glowSize = Vector2.one * 150;
			SetupToBringToFront(GameUI.instance.keitaiHomeManager.settingsButtonParentGO);
			break;
		case HUDElements.Phone_CloseButton:
			glowSize = Vector2.one * 150;
			SetupToBringToFront(GameUI.instance.keitaiHomeManager.closeButtonParentGO);
			break;

		case HUDElements.Sonar_CloseButton:
			glowSize = Vector2.one * 150;
			SetupToBringToFront(GameUI.instance.sonarUIManager.closeButtonParentGO);
			break;

		case HUDElements.StageClear_CloseButton:
			glowSize = Vector2.one *150;
			SetupToBringToFront(GameUI.instance.stageSuccessDialog.button.gameObject);
			break;

		case HUDElements.ContextButton:
			glowSize = Vector2.one * 300;
			SetupToBringToFront(GameUI.instance.hud.contextButtonParentGO);
			break;
		case HUDElements.DashButton:
			glowSize = Vector2.one * 300;
			SetupToBringToFront(GameUI.instance.hud.dashButtonParentGO);
			break;
		case HUDElements.ItemButton:
			glowSize = Vector2.one * 300;
			SetupToBringToFront(GameUI.instance.hud.weaponButtonParentGO);
			break;
		case HUDElements.PhoneButton:
			glowSize = Vector2.one * 300;
			SetupToBringToFront(GameUI.instance.hud.keitaiButtonParentGO);
			break;
		case HUDElements.Dashbar:
			glowSize = new Vector2(500, 100);
			SetupToBringToFront(GameUI.instance.hud.dashBarParentGO);
			break;
		case HUDElements.ItemBar:
			glowSize = new Vector2(400, 375);
			// Targets whichever of the contract or expand buttons is currently active.
			SetupToBringToFront(GameUI.instance.hud.weaponPanelContractBtn.gameObject.activeSelf? GameUI.instance.hud.weaponPanelContractBtn.gameObject : GameUI.instance.hud.weaponPanelExpandBtn.gameObject );
			break;
		case HUDElements.Timer:
			glowSize = new Vector2(550, 300);
			SetupToBringToFront(GameUI.instance.hud.timerParentGO);
			break;
		case HUDElements.ItemBarItemInList:
			glowSize = new Vector2(250, 250);
			// The weapon panel is set up before scrolling. If the item isn't found, no target is
			// set and ShowWindow reports the error.
			GameUI.instance.hud.DoInitialWeaponPanelSetup();
			GameObject findItem = GameUI.instance.hud.ScrollToItemInWeaponList(_elementData);
			if(findItem != null) {
				SetupToBringToFront(findItem);
			}
			break;
		}
	}

	public override void ShowWindow() {
		//Reconfigure if this window is already doing an overlay
		if (doingOverlay) {
			Finish ();
		}

		if (objAffected == null) {
			Debug.LogError("Unable to perform UIOverlay with params: " + _overlayOnly + ", " + _element + ", " + _elementData);
			Debug.LogError("Please make sure the player has an item of this ikey before attempting to show this overlay");
			return;
		}
		StartCoroutine("Do");
	}

	protected override IEnumerator Do() {
		Begin();

		EZGUIPanel.BringIn();

		if (_overlayOnly) {
			inputBlockerGO.SetActive(false);
		} else {
			
			inputBlockerGO.SetActive(true);
		}

		// Set only after the panel is in, so Finish from now on performs the full teardown.
		doingOverlay = true;

		//For tweening other stuff in later
		yield return null;
		// Each frame keeps the target's current X and Y but forces its Z to one unit less than
		// this window's, and moves the glow to the same point. The loop has no exit of its own.
		while (true) {
			newObjPos = objAffected.transform.position;
			newObjPos.z = (transform.position.z-1f);
			objAffected.transform.position = newObjPos;
			glowSprite.transform.position = newObjPos;

			yield return null;
		}
	}

	/// <summary>
	/// Records the local position that Finish restores and scales the glow to the size chosen in
	/// Configure.
	/// </summary>
	void SetupToBringToFront(GameObject go) {
		objAffected = go;
		originalObjAffectedLocalPos = go.transform.localPosition;
		originalObjAffectedPos = go.transform.position;
		glowSprite.transform.localScale = new Vector3(glowSize.x, glowSize.y, 1);
	}

	


	public override void Finish() {
		
		//Don't finish if not even doing an overlay yet
		if (!doingOverlay) {
			return;
		}

		if (EZGUIPanel.gameObject.activeSelf) {
			EZGUIPanel.Dismiss();
		}

		doingOverlay = false;

		if (objAffected != null) {
			// Restoring the local position undoes the Z shift applied every frame in Do.
			objAffected.transform.localPosition = originalObjAffectedLocalPos;
			objAffected = null;

		} else {
			Debug.LogError("objAffected was null in GameUIWindow_UIOverlayTutorial.Finish(). This should never happen.");
		}
		base.Finish();
	}


}
