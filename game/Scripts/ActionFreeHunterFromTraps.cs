/*
 * Unfreezes and unnets a hunter so it is no longer trapped.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionFreeHunterFromTraps")]
public class ActionFreeHunterFromTraps : Action {

		public EntitySpawnHunter spawner;
		public AgentHunter hunter;

    public override void Act (Agent subject)
    {
			// A hunter spawned by spawner takes priority and overwrites the hunter field.
			// Otherwise the assigned hunter is used, and with neither of them set nothing happens.
			if(spawner != null && spawner.GetSpawnedGameObject() != null)
			{
				hunter = spawner.GetSpawnedGameObject().GetComponent<AgentHunter>();
				hunter.Unfreeze();
				hunter.Unnet();
			} else if(hunter != null) {
				hunter.Unfreeze();
				hunter.Unnet();
			}
    }
}
