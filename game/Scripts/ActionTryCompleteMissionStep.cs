/*
 * Asks a mission to complete the step with the given ID; skipped when the mission is missing or
 * the ID is null or empty.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionTryCompleteMissionStep")]
public class ActionTryCompleteMissionStep : Action 
{	
	public EntityMission mission;
	public string missionStepID;
	
	public override void Act (Agent subject)
	{
		if(mission == null || string.IsNullOrEmpty(missionStepID))
			return;
		
		mission.TryCompleteStep(missionStepID);
	}
}
