/*
 * Adds moneyAmount to the mission's money award each time the continuous base class calls
 * DoEffect.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Mission Reward System/ActionRewardContinuousMoney")]
public class ActionRewardContinuousMoney : ActionContinuous {
	
	public EntityMission mission;
	public float moneyAmount;
	
	
	public override void DoEffect()
	{
		mission.currentMoneyAward += moneyAmount;
	}
}
