/*
 * Fails the referenced mission on behalf of the subject agent; with no mission set, nothing
 * happens.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionMissionFailure")]
public class ActionMissionFailure : Action 
{	
	public EntityMission mission;
	
	public override void Act (Agent subject)
	{
		if(mission == null) return;
		mission.Fail(subject);
	}
}
