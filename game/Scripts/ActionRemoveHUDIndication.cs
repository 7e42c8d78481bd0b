/*
 * Ends the tutorial overlay by calling Finish on its manager.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionRemoveHUDIndication")]
public class ActionRemoveHUDIndication : Action {

    public override void Act (Agent subject)
    {
				GameUI.instance.uiOverlayTutorialManager.Finish();
    }
}
