/*
 * True only when targetMission is set and reports being in its mission. A missing mission logs a
 * warning and returns false.
 */
using UnityEngine;

[AddComponentMenu("RfM - Conditions/ConditionIsInMission")]
public class ConditionIsInMission : Condition {
	
	public EntityMission targetMission;
	
	public override bool Act(Agent subject) {
		if(targetMission == null) {
			Debug.LogWarning("targetMission is null.");
			return false;
		}
		
		
		if(targetMission.IsInMission() == false) {
			return false;
		} else {
			return true;
		}
	}
}
