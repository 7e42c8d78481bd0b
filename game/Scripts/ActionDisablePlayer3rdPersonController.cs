/*
 * Switches off third-person control by clearing the control-enabled flag on the stage player's
 * controller.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionDisablePlayer3rdPersonController")]
public class ActionDisablePlayer3rdPersonController : Action 
{
	public override void Act (Agent subject)
	{
		Stage.instance.playerAgent.controller3rdPerson.controlEnabledLDCF = false;
	}
}
