/*
 * Finds the agent of a chosen type that is farthest from the player and either catches or despawns
 * it. The action type is first mapped to an agent type. A scan of every Agent in the scene then
 * keeps the farthest match. A second switch on the same action type applies the effect.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionEffectFurthestAgent (Despawn/Capture 1 random Agent)")]
public class ActionEffectFurthestAgent : Action {

		public enum ActionEffectFurthestAgentActionType
		{
				CaptureRunner,		
				DespawnRunner,
				DespawnHunter		
		}

		public ActionEffectFurthestAgentActionType actType;

    public override void Act(Agent subject)
    {
				Agent.AgentType type = Agent.AgentType.Runner;
				switch(actType)
				{
				case ActionEffectFurthestAgentActionType.CaptureRunner:
					type = Agent.AgentType.Runner;
					break;
				case ActionEffectFurthestAgentActionType.DespawnRunner:
					type = Agent.AgentType.Runner;
					break;
				case ActionEffectFurthestAgentActionType.DespawnHunter:
					type = Agent.AgentType.Hunter;
					break;							
				}

				Vector3 p = Stage.instance.playerAgent.gameObject.transform.position;
				Agent choice = null;
				float dist = 0.0f;
				// Each call scans the whole scene. An agent standing exactly at the player's
				// position is never chosen, because the test is strictly greater than the starting
				// distance of 0.
				foreach (Agent a in FindObjectsOfType(typeof(Agent)))
				{
						// Make sure we are the right kind of agents
						if(a.agentType != type)
							continue;
						
						// See if we're furthest
						float options1Dist = Vector3.Distance(p, a.transform.position);
						if (options1Dist > dist)
						{
								dist = options1Dist;
								choice = a;
						}
				}

				// When no agent of the type exists, nothing happens.
				if(choice != null)
				{
					switch(actType)
					{
					case ActionEffectFurthestAgentActionType.CaptureRunner:
						(choice as AgentRunner).Catch();
						break;
					case ActionEffectFurthestAgentActionType.DespawnRunner:
						(choice as AgentRunner).Despawn();
						break;
					case ActionEffectFurthestAgentActionType.DespawnHunter:
						(choice as AgentHunter).Despawn();
						break;							
					}
				}
    }
}
