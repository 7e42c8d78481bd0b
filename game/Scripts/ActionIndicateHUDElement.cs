/*
 * Configures the tutorial overlay for element with only the second flag set, then shows the
 * window.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionIndicateHUDElement")]
public class ActionIndicateHUDElement : Action {

		public HUDElements element;
    public override void Act (Agent subject)
    {
			GameUI.instance.uiOverlayTutorialManager.Configure(false, true, element, string.Empty);
			GameUI.instance.uiOverlayTutorialManager.ShowWindow();
    }
}
