/*
 * Marks the referenced mission as succeeded on behalf of the subject; with no mission set, nothing
 * happens.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionMissionSuccess")]
public class ActionMissionSuccess : Action 
{	
	public EntityMission mission;
	
	public override void Act (Agent subject)
	{
		if(mission == null) return;
		mission.Succeed(subject);
	}
}
