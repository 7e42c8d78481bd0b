/*
 * Makes every hunter that is locked onto the player drop its target and react as if a smoke bomb
 * went off at its own position.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionHunterLostPlayer")]
public class ActionHunterLostPlayer : Action 
{	
	public override void Act (Agent subject)
	{
		foreach(AgentHunter hunter in Agent.GetAllAgents(Agent.AgentType.Hunter)){
			if(hunter != null){
			    Agent playerAgent = hunter.GetLockedOnTarget();
				if(playerAgent == null || playerAgent.agentType != Agent.AgentType.Player)
					continue;
			
		       hunter.RemoveTarget();
		       hunter.HitBySmokeBomb(hunter.transform.position, 1.0f);
			}
		}
	}
}
