/*
 * Activates or deactivates a target game object according to the enable flag; with no target set,
 * nothing happens.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionToggleGameObject")]
public class ActionToggleGameObject : Action 
{
	public GameObject gameObjectTarget;
	public bool enable;
	
	public override void Act (Agent subject)
	{
		if(gameObjectTarget == null)
			return;
	
		gameObjectTarget.SetActive(enable);
	}
}
