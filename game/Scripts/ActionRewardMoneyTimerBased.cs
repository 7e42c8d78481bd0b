/*
 * Reads the fraction of the mission's time that remains through an animation curve and scales the
 * result. It then adds to, multiplies or sets the mission's money award with that value.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Mission Reward System/ActionRewardMoneyTimerBased")]
public class ActionRewardMoneyTimerBased : ActionReward {
	
	public ActionRewardMathType method;
	public AnimationCurve amountForTimeRemaining;
	public float amountForTimeRemainingScaler=1000;
	
	
	public override void Act(Agent subject) {
		// Example: 30 of 120 seconds elapsed gives 0.75. A curve value of 0.5 at that point, times
		// the default scaler of 1000, yields 500.
		float missionPercTimeRemaining = 1.0f - mission.secondsElapsed / mission.secondsDuration;
		float moneyAmount = amountForTimeRemaining.Evaluate(missionPercTimeRemaining) * amountForTimeRemainingScaler;
		
		if(method == ActionRewardMathType.AddMoney) {
			mission.currentMoneyAward += moneyAmount;
		} else if(method == ActionRewardMathType.MultiplyMoney) {
			mission.currentMoneyAward *= moneyAmount;
		} else if(method == ActionRewardMathType.SetMoney) {
			mission.currentMoneyAward = moneyAmount;
		}
	}
	
}
