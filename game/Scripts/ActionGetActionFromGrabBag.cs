/*
 * Asks a grab-bag entity for one action and runs it with the same subject; if none comes back, an
 * error is logged.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionGetActionFromGrabBag")]
public class ActionGetActionFromGrabBag : Action 
{
	public EntityActionGrabBag container;
	
	public override void Act (Agent subject)
	{
		if(container == null) return;
			
		Action action = container.GetAction();
		if(action != null)
			action.Act(subject);
		else
			Debug.LogError("Error in ActionGetActionFromGrabBag : returned action was null");
	}
}
