/*
 * Starts the tutorial-operator dialog on the referenced NPC dialog entity when acted on; the
 * subject agent is ignored.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionActivateDialog")]
public class ActionActivateDialog : Action 
{	
	public EntityTriggerNPCDialogInterface dialogEntityToActivate;
	
	public override void Act (Agent subject)
	{
		dialogEntityToActivate.ActivateDialogForTutorialOperator();
	}
}
