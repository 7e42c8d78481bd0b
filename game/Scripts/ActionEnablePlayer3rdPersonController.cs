/*
 * Switches on third-person control by setting the control-enabled flag on the stage player's
 * controller.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionEnablePlayer3rdPersonController")]
public class ActionEnablePlayer3rdPersonController : Action 
{
	public override void Act (Agent subject)
	{
		Stage.instance.playerAgent.controller3rdPerson.controlEnabledLDCF = true;
	}
}
