/*
 * Shows a mission success dialog with the completer's name, try points and acquired items. It then
 * waits for a button tap or a timeout and passes the result to the callback set by
 * ConfigureDialog. The result is the tapped button's index, or -1 on timeout. ConfigureDialog must
 * run before the window opens because Do reads _mission.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameUIWindow_MissionSuccessDialog : GameUIWindow {
	public SpriteText tryPointsLabel;
	public SpriteText missionTitleLabel;
	public SpriteText missionResultLabel;
	public UIPanel panel;
	public BTButton[] buttons;
	public UIScrollList itemScrollList;
	public GameObject itemButtonPrefab;

	private float _timeout;
	private EntityMission _mission;
	private System.Action<int> _f;

	/// <summary>
	/// -1 means no button has been chosen yet. It is reset at the start of each Do.
	/// </summary>
	private int result = -1;

	public void ConfigureDialog(float timeout, EntityMission mission, System.Action<int> f = null) {
		_timeout = timeout;
		_mission = mission;
		_f = f;
	}
	
	protected override IEnumerator Do() {
		Begin();
		
		result = -1;
		
		//configure success dialog box
		Agent byAgent = _mission.GetCompletingAgent();

		missionResultLabel.Text = string.Format( Language.Get(_mission.missionDescriptionKey, "MissionSuccess"), byAgent == null ? "" : byAgent.characterName);

		tryPointsLabel.Text = string.Format(Language.Get("TryPointsFormat", "InGameGUI"), Stage.instance.GetTryPoints().ToString());
		
		//bring in panel and shut off the rest of the HUD
		panel.BringIn();

		PopulateScrolllist(Stage.instance.GetPlayerAcquiredItemsItemData());

		//register callbacks to the buttons
		foreach(BTButton b in buttons) {
			b.scriptWithMethodToInvoke = this;
			b.methodToInvoke = "OnButtonTap";
		}
		
		//wait until cancel happens or result
		float startTime = Time.realtimeSinceStartup;
		// A timeout of zero or less waits until a tap. Real time is used, so the timeout is
		// unaffected by time scale. With a timeout of 5 and no tap, the callback receives -1 after
		// about 5 seconds.
		while(result == -1 && (_timeout <= 0 || Time.realtimeSinceStartup - startTime < _timeout )) {
			yield return new WaitForEndOfFrame();
		}
		
		if(_f != null) {
			_f(result);
		}
						
		Finish();
	}

	public override void Finish() {
		Stage.instance.playerCameraGroup.cameraController = null;

		//Dismiss panel
		if(panel.gameObject.activeSelf) {
			panel.Dismiss();
		}
		
		base.Finish();
	}

    public void OnButtonTap(object sender) {
        // The result is the sender's index in buttons. A sender not in the array is logged, and
        // result stays unchanged.
        int i = 0;
        bool found = false;
        foreach (BTButton btn in buttons) {
            if (btn == sender) {
                found = true;
                break;
            }

            i++;
        }

        if (!found) {
            Debug.LogError("RunForMoneyDialogBox button not setup properly. Check Buttons array.");
            return;
        }

        result = i;
    }

	/// <summary>
	/// Packs items into row objects. When the current row reports IsLineFull, that row is added and
	/// a new one is cloned. The last row is always added, so an empty list still yields one empty
	/// row. Null entries are logged and skipped.
	/// </summary>
	private void PopulateScrolllist(List<ItemData> itemDataList) {
		GameObject itemButton;
		ItemList itemList;

		itemButton =  Instantiate(itemButtonPrefab) as GameObject;
		itemList = itemButton.GetComponent<ItemList>() as ItemList;
		
		itemScrollList.ClearList(true);

		int itemCount = 0;

		foreach(ItemData itemData in itemDataList) {
			if(itemData == null){
				Debug.LogError("Null error in PopulateScrolllist (GameUI_MissionSuccessDialog)");
				continue;
			}

			Debug.Log(itemData.name);

			if (itemList.IsLineFull) {
				itemScrollList.AddItem(itemList.gameObject);

				itemButton =  Instantiate(itemButtonPrefab) as GameObject;
				itemList = itemButton.GetComponent<ItemList>() as ItemList;
			}

			int stackSize = 0;

			itemList.Add(itemData.iKey, stackSize, itemData, null);

			itemCount++;
		}

		itemScrollList.AddItem(itemList.gameObject);
	}
}
