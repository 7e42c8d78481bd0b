/*
 * Applies amount to the mission's money award by adding, multiplying or replacing it, as chosen by
 * method; any other method value changes nothing.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Mission Reward System/ActionRewardMoneyOnce")]
public class ActionRewardMoneyOnce : ActionReward {
	
	public float amount;
	public ActionRewardMathType method;
	
	
	public override void Act(Agent subject) {
		if(method == ActionRewardMathType.AddMoney) {
			mission.currentMoneyAward += this.amount;
		} else if(method == ActionRewardMathType.MultiplyMoney) {
			// Example: multiplying by 1.5 turns 200 into 300.
			mission.currentMoneyAward *= this.amount;
		} else if(method == ActionRewardMathType.SetMoney) {
			mission.currentMoneyAward = this.amount;
		}
	}
}
