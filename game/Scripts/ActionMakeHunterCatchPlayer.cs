/*
 * Forces the hunter spawned by a hunter spawner to catch the player. A missing spawner is logged
 * as a configuration error, while a spawner with nothing spawned is skipped silently.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionMakeHunterCatchPlayer")]
public class ActionMakeHunterCatchPlayer : Action 
{	
	public EntitySpawnHunter hunterSpawner;
	
	public override void Act (Agent subject)
	{
		if(hunterSpawner == null)
		{
			Debug.LogError("Improperly configured component: ActionMakeHunterCatchPlayer. hunterSpawner is null ("+name+")");
			return;
		}
		if(hunterSpawner.GetSpawnedGameObject() == null)
			return;
		
		AgentHunter hunter = (AgentHunter) hunterSpawner.GetSpawnedGameObject().GetComponent<AgentHunter>();
		if(hunter != null)
			hunter.ForceCatchPlayer();
	}
}
