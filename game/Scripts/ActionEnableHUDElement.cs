/*
 * Removes element from the stage's array of disabled HUD elements, then has the UI refresh its
 * disabled elements.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions-Tutorial/ActionEnableHUDElement")]
public class ActionEnableHUDElement : Action {

		public HUDElements element;
		
    public override void Act (Agent subject)
    {
				List<HUDElements> newArray = new List<HUDElements>(Stage.instance.disableHUDElements);
				// List.Remove drops only the first match, so an element that was added twice stays
				// disabled after one call.
				newArray.Remove(element);
				Stage.instance.disableHUDElements = newArray.ToArray();
				GameUI.instance.UpdateDisabledHUDElements();
    }
}
