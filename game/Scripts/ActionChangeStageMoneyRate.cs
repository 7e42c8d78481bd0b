/*
 * Replaces the current stage's money award per second with one fixed configured amount.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionChangeStageMoneyRate")]
public class ActionChangeStageMoneyRate : Action 
{
	public float newMoneyAmount;
	
	public override void Act (Agent subject)
	{
		Stage.instance.ChangeMoneyAwardPerSecond(newMoneyAmount);
	}
}
