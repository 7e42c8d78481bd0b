/*
 * True when the stage reports at least one captured runner.
 */
using UnityEngine;


[AddComponentMenu("RfM - Conditions/ConditionIsRunnerCaptured")]
public class ConditionIsRunnerCaptured : Condition {
	
	public override bool Act(Agent subject) {

		if(Stage.instance.GetCapturedRunners().Length > 0) {
			return true;
		} else {
			return false;
		}
	}
}
