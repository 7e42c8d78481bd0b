/*
 * Counts the relevant mission steps whose completion has already run and adds a money award that
 * grows with each step.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Mission Reward System/ActionRewardMoneyIncremental")]
public class ActionRewardMoneyIncremental : ActionReward {
	
	public string[] relevantStepIDs;
	public float firstMoneyAward;
	public float moneyAwardIncrement;
	
	public override void Act(Agent subject) {
		int numStepsComplete=0;
		
		foreach(string id in relevantStepIDs) {
			if(mission.MissionStepByID(id).onStepCompleteDone == true) {
				numStepsComplete++;
			}
		}
		
		if(numStepsComplete >= 1) {
			// Example: a first award of 100, an increment of 50 and three completed steps add 100
			// + 2 × 50 = 200. Each Act adds the amount again.
			mission.currentMoneyAward += firstMoneyAward + (numStepsComplete - 1) * moneyAwardIncrement;
		}
	}
}
