/*
 * Tests whether the stage's run timer, elapsed or remaining, lies between two bounds given in
 * either order, after rounding it to whole seconds.
 */
using UnityEngine;

[AddComponentMenu("RfM - Conditions/ConditionIsRunTimerBetween")]
public class ConditionIsRunTimerBetween : Condition {
	
	public int secondsVal1;
	public int secondsVal2;
	public bool valuesAreTimeRemaining = false;
	public bool valuesAreInclusive = true;
	
	public override bool Act(Agent subject) {
		int elapsedSeconds;
		
		if(valuesAreTimeRemaining == true)
			elapsedSeconds = Mathf.RoundToInt(Stage.instance.GetRunTimerRemaining());
		else
			elapsedSeconds = Mathf.RoundToInt(Stage.instance.GetRunTimerElapsed());
			
			
		
		if(valuesAreInclusive) {
			// Example: with bounds 60 and 30, a time of 29.6 seconds rounds to 30, which is true
			// when inclusive and false when exclusive.
			return (elapsedSeconds <= Mathf.Max(secondsVal1, secondsVal2) && elapsedSeconds >= Mathf.Min(secondsVal1, secondsVal2));
		} else {
			return (elapsedSeconds < Mathf.Max(secondsVal1, secondsVal2) && elapsedSeconds > Mathf.Min(secondsVal1, secondsVal2));
		}
	}
}
