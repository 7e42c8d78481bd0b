/*
 * Returns the weapon panel's expand and contract buttons to their normal, usable state.
 */
using UnityEngine;


public class ActionEnableItemBarButton : Action {

    public override void Act (Agent subject)
    {
			GameUI.instance.hud.weaponPanelExpandBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        GameUI.instance.hud.weaponPanelContractBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
    }
}
