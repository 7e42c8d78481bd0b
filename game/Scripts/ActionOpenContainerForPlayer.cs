/*
 * Forces the referenced container open for the stage's player agent, whichever agent triggered the
 * action.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionOpenContainerForPlayer")]
public class ActionOpenContainerForPlayer : Action 
{	
	public EntityContainer container;
	
	public override void Act (Agent subject)
	{
		if(container == null) return;
		container.ForceOpenForAgent(Stage.instance.playerAgent);
	}
}
