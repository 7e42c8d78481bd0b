/*
 * Simulates a player tap on one HUD element. The item, dash and context buttons go through
 * GameUI's simulated taps, while the item bar toggles the weapon panel.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionAutoTapHUDElement")]
public class ActionAutoTapHUDElement : Action {

		public HUDElements element;
		
    public override void Act (Agent subject)
    {
			// Any element other than these four leaves Act with no effect.
			if(element == HUDElements.ItemButton)
			{
				GameUI.instance.SimulateWeaponButtonTap();
			} else if(element == HUDElements.DashButton) {
				GameUI.instance.SimulateDashButtonTap();
			} else if(element == HUDElements.ContextButton) {
				GameUI.instance.SimulateContextButtonTap();
			} else if(element == HUDElements.ItemBar) {
				GameUI.instance.hud.ToggleWeaponPanel();
			}
    }
}
