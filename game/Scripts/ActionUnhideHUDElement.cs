/*
 * Removes element from the stage's array of hidden HUD elements and refreshes the hidden elements.
 * Only the first matching entry is removed.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions-Tutorial/ActionUnhideHUDElement")]
public class ActionUnhideHUDElement : Action {

		public HUDElements element;
		
    public override void Act (Agent subject)
    {
				List<HUDElements> newArray = new List<HUDElements>(Stage.instance.hideHUDElements);
				newArray.Remove(element);
				Stage.instance.hideHUDElements = newArray.ToArray();

                GameUI.instance.UpdateHiddenHUDElements();
    }
}
