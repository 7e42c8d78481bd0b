/*
 * Runs configured Action lists when a qualifying agent enters, stays in or leaves the trigger
 * collider. An agent qualifies if its type is listed in enabledForAgentTypes, which defaults to
 * Player only, or if it appears in enabledForAgents. Colliders without an Agent component are
 * ignored, and nothing runs while the entity is off.
 */
using UnityEngine;

/// <summary>
/// EntityTriggerArea.cs
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerArea")]
public class EntityTriggerArea : EntityTrigger
{
	public Action[] triggerOnAgentStay;
	public Action[] triggerOnAgentEnter;
	public Action[] triggerOnAgentExit;
	
	public Agent[] enabledForAgents;
	public Agent.AgentType[] enabledForAgentTypes = new Agent.AgentType[] {Agent.AgentType.Player};

    void Start()
    {
        // Start only logs the missing trigger collider. The component keeps running.
        if (this.collider == null || !this.collider.isTrigger)
            Debug.LogError("Error: Objects with the script 'EntityTriggerArea' require a trigger collider to be attached.");
    }

	/// <summary>
	/// The type list is checked first, then identity. For example, a hunter whose type is not
	/// listed still qualifies if it appears in enabledForAgents.
	/// </summary>
	bool AgentCanTrigger(Agent a)
	{
		if(a == null)
		{
            return false;
		}
	
		foreach (Agent.AgentType key in enabledForAgentTypes)
		{
			if(a.agentType == key)
			{
				return true;
			}
		}
		
		foreach (Agent key in enabledForAgents)
		{
			if(key == a)
			{
				return true;
			}
		}
		
		return false;
	}

	public void OnTriggerEnter(Collider other)
	{
        if (!on)
            return;
 
		// A null list skips the event before the component lookup is done.
		if(triggerOnAgentEnter == null)
			return;

        Agent agent = other.GetComponent<Agent>();

		if(!AgentCanTrigger(agent))
		{
			return;
		}
		
		foreach(Action action in triggerOnAgentEnter)
		{
			action.Act(agent);
		}
	}
	
	public void OnTriggerExit(Collider other)
	{
        if (!on)
            return;

		if(triggerOnAgentExit == null)
			return;

		Agent agent = other.GetComponent<Agent>();

		if(!AgentCanTrigger(agent))
		{
			return;
		}

		foreach(Action action in triggerOnAgentExit)
		{
			action.Act(agent);
		}
	}
	
	/// <summary>
	/// Fires on every physics step while the agent stays inside, so these actions repeat.
	/// </summary>
	public void OnTriggerStay(Collider other)
	{
        if (!on)
            return;

		if(triggerOnAgentStay == null)
			return;
		
		Agent agent = other.GetComponent<Agent>();
		
		if(!AgentCanTrigger(agent))
		{
			return;
		}
		
		foreach(Action action in triggerOnAgentStay)
		{
			action.Act(agent);
		}
	}
}
