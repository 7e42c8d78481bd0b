/*
 * Passes its three inspector-set modifiers to the stage's try-point adjustment and ignores the
 * triggering agent.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Try Point Modification/Affect Try Points (flat)")]
public class ActionAffectTryPoints : Action {

		public int missionsSucceededMod;
		public int huntersActiveMod;
		public int flatValueMod;

    public override void Act (Agent subject)
    {
			// The arguments go in as flat value, then missions succeeded, then hunters active,
			// which is not the order the fields are declared in.
			Stage.instance.AffectTryPoints(flatValueMod, missionsSucceededMod, huntersActiveMod);
    }
}
