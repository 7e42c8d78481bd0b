/*
 * Writes a new seconds-until-start value into a mission, then restarts the mission's start timer
 * unless restartStartTimer is cleared.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionChangeMissionStartTime")]
public class ActionChangeMissionStartTime : Action 
{	
	public EntityMission mission;
	public float newSecondsUntilStartValue;
	public bool restartStartTimer =true;
	
	public override void Act (Agent subject)
	{
		mission.secondsUntilStart = newSecondsUntilStartValue;
		
		if(restartStartTimer) mission.RestartStartTimer();
	}
}
