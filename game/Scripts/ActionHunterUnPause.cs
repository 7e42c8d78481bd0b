/*
 * Resets the behaviour of the hunter a spawner produced and switches it on; this is skipped if
 * nothing is spawned or the spawned object has no AgentHunter.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionHunterUnPause")]
public class ActionHunterUnPause : Action 
{	
	public EntitySpawn huntersSpawner;
	
	public override void Act (Agent subject)
	{	
		if(huntersSpawner.GetSpawnedGameObject() != null){
			AgentHunter agentHunter = huntersSpawner.GetSpawnedGameObject().GetComponent<AgentHunter>();
			if(agentHunter != null){
				agentHunter.ResetBehavior(true, true);
				agentHunter.on = true;
			}
		}
	}
}
