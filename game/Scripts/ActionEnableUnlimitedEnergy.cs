/*
 * Turns on the player agent's unlimited energy effect.
 */
using UnityEngine;


public class ActionEnableUnlimitedEnergy : Action {

		
    public override void Act (Agent subject)
    {
			Stage.instance.playerAgent.EffectsUnlimitedEnergy(true);
    }
}
