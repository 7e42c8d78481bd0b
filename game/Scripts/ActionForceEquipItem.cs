/*
 * Configures the tutorial overlay to point at item ikey in the item bar list, with both flags
 * false, then shows the overlay window.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionForceEquipItem")]
public class ActionForceEquipItem : Action {


		public string ikey = "item001energyneo";
    public override void Act (Agent subject)
    {
				GameUI.instance.uiOverlayTutorialManager.Configure(false, false, HUDElements.ItemBarItemInList, ikey);
				GameUI.instance.uiOverlayTutorialManager.ShowWindow();
    }
}
