/*
 * Shows or hides an entity by setting its hidden flag to the opposite of visible.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionToggleEntityVisibility")]
public class ActionToggleEntityVisibility : Action 
{
	public Entity entity;
	public bool	visible;
	
	public override void Act (Agent subject)
	{
		if(entity == null)
			return;
		
		entity.hidden = !visible;
	}
}
