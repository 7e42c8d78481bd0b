/*
 * Appends element to the stage's array of disabled HUD elements by rebuilding the array through a
 * list, then has the UI refresh its disabled elements.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions-Tutorial/ActionDisableHUDElement")]
public class ActionDisableHUDElement : Action {

		public HUDElements element;
		
    public override void Act (Agent subject)
    {
				List<HUDElements> newArray = new List<HUDElements>(Stage.instance.disableHUDElements);
				// Duplicates are not checked, so acting twice stores the element twice.
				newArray.Add(element);
				Stage.instance.disableHUDElements = newArray.ToArray();
                GameUI.instance.UpdateDisabledHUDElements();
    }
}
