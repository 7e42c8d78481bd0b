/*
 * Configures the tutorial overlay for element with the first flag set and no item key, then shows
 * the window.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionForceUseHUDElement")]
public class ActionForceUseHUDElement : Action {

		public HUDElements element;
    public override void Act (Agent subject)
    {
				GameUI.instance.uiOverlayTutorialManager.Configure(true, false, element, string.Empty);
				GameUI.instance.uiOverlayTutorialManager.ShowWindow();
    }
}
