/*
 * Turns off the player agent's unlimited energy effect and passes overrideStaminaMaxTime along.
 */
using UnityEngine;


public class ActionDisableUnlimitedEnergy : Action {

		public float overrideStaminaMaxTime;
		
    public override void Act (Agent subject)
    {
			Stage.instance.playerAgent.EffectsUnlimitedEnergy(false, overrideStaminaMaxTime);
    }
}
