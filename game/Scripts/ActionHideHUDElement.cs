/*
 * Appends element to the stage's array of hidden HUD elements and has the UI refresh its hidden
 * elements. Acting twice stores the element twice.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions-Tutorial/ActionHideHUDElement")]
public class ActionHideHUDElement : Action {

		public HUDElements element;
		
    public override void Act (Agent subject)
    {
				List<HUDElements> newArray = new List<HUDElements>(Stage.instance.hideHUDElements);
				newArray.Add(element);
				Stage.instance.hideHUDElements = newArray.ToArray();
                GameUI.instance.UpdateHiddenHUDElements();
    }
}
