/*
 * Tags agents of this class as standard NPCs through the overridden type property.
 */
using UnityEngine;

public class AgentNPC : Agent
{
	public override AgentType agentType
	{
		get
		{
			// NPC is not a participating type, so LateUpdate never records this agent's velocity.
			return AgentType.NPC;
		}
	}
}
