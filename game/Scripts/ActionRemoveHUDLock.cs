/*
 * Calls Finish on the tutorial overlay manager, the same call used to remove an indication.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionRemoveHUDLock")]
public class ActionRemoveHUDLock : Action {

    public override void Act (Agent subject)
    {
				GameUI.instance.uiOverlayTutorialManager.Finish();
    }
}
