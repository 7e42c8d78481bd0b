/*
 * Despawns whichever agent triggered the action and ignores a null subject.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionDespawner (Despawns Triggering Agent)")]
public class ActionDespawner : Action {

    public override void Act(Agent subject)
    {
			if (subject == null)
                return;

			subject.Despawn();
    }
}
