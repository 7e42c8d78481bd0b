/*
 * Offers the player a context button while they stand inside the trigger collider, and runs Action
 * lists when that button is tapped or held. Entering as a player points GameUI's context button at
 * this object. GameUI then calls OnUIButtonTap or OnUIButtonHolding, which run the actions and
 * record the sender. Leaving, or switching the entity off while it is the current target, restores
 * the default button.
 */
using UnityEngine;

/// <summary>
/// EntityTriggerContextButton
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerContextButton")]
public class EntityTriggerContextButton : EntityTrigger, IAgentInteractTarget
{
    // Public Fields:

	public ContextButtonIcon contextIcon;
    public Action[] triggerOnContextButtonTap;
	public Action[] triggerOnContextButtonHolding;
	public Action[] triggerOnPushingAgentLeave;
	public Animation animateOnContextButtonTap;
	
	/// <summary>
	/// The agent that last tapped or held the button.
	/// </summary>
	private Agent pushingAgent;
	

    void Start()
    {
        if (this.collider == null || !this.collider.isTrigger)
            Debug.LogError("Error: Objects with the script 'EntityTriggerContextButton' require a trigger collider to be attached.");
    }

	public virtual void OnUIButtonTap(Agent sender)
	{
        if (!on)
            return;

        if (sender == null)
			return;
		
		foreach(Action action in triggerOnContextButtonTap)
		{
			action.Act(sender);
		}
		
		// The animation is optional.
		if(animateOnContextButtonTap != null)
		{
			animateOnContextButtonTap.Play();
		}
		
		this.pushingAgent = sender;
	}
	
	public virtual void OnUIButtonHolding(Agent sender)
	{
        if (!on)
            return;

        if (sender == null)
			return;
	
		foreach(Action action in triggerOnContextButtonHolding)
		{
			action.Act(sender);
		}
	
		this.pushingAgent = sender;
	}

    /// <summary>
    /// Switching off while the button points here resets it, so the UI is not left pointing at an
    /// inactive trigger.
    /// </summary>
    protected override void OnValueChanged(bool newValue)
    {
        if (newValue == false && GameUI.instance.IsContextTarget(this))
            GameUI.instance.ConfigureDefaultContextButton();
    }

    bool AgentCanTrigger(Agent a)
	{
		if(a == null)
		{
            return false;
		}

		// Only players can use this button.
		if (a.agentType != Agent.AgentType.Player)
        {
            return false;
        }
		
		return true;
	}

    public void OnTriggerEnter(Collider other)
    {
        if (!on)
            return;

        Agent agent = other.GetComponent<Agent>();

        if (!AgentCanTrigger(agent))
        {
            return;
        }

        if (agent.agentType == Agent.AgentType.Player)
            GameUI.instance.ConfigureContextButton(contextIcon, this);
    }

    public void OnTriggerExit(Collider other)
	{
        if (!on)
            return;

        Agent agent = other.GetComponent<Agent>();

		if(!AgentCanTrigger(agent))
		{
			return;
		}

		// Resets only while this object is still the target, so it does not overwrite a button
		// another trigger has configured since.
		if(agent.agentType == Agent.AgentType.Player && GameUI.instance.IsContextTarget(this))
			GameUI.instance.ConfigureDefaultContextButton();

        
        if ((agent = this.pushingAgent))
        {
            foreach (Action action in triggerOnPushingAgentLeave)
                action.Act(agent);
        }
	}
}
