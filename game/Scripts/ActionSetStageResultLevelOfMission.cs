/*
 * Replaces both the success and the failure stage result levels stored on a mission. If no mission
 * is set, nothing changes.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionSetStageResultLevelOfMission")]
public class ActionSetStageResultLevelOfMission : Action 
{	
	public EntityMission mission;
	public StageResultLevel newStageResultLevelForSuccess;
	public StageResultLevel newStageResultLevelForFailure;
	
	public override void Act (Agent subject)
	{	
		if(mission == null)
		{
			return;
		}
		
		mission.stageResultLevelForFailure = newStageResultLevelForFailure;
		mission.stageResultLevelForSuccess = newStageResultLevelForSuccess;
	}
}
