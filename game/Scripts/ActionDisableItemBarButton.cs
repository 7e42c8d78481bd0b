/*
 * Closes the weapon panel and disables both its expand and contract buttons, so the item bar
 * cannot be opened.
 */
using UnityEngine;


public class ActionDisableItemBarButton : Action {

    public override void Act (Agent subject)
    {
			GameUI.instance.hud.DismissWeaponPanel(null);
			GameUI.instance.hud.weaponPanelExpandBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			GameUI.instance.hud.weaponPanelContractBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
    }
}
