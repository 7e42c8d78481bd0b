/*
 * Scales the current stage's money award per second by a factor; for example, 10 per second times
 * 1.5 gives 15.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionChangeStageMoneyRateMultiple")]
public class ActionChangeStageMoneyRateMultiple : Action 
{
	public float newMoneyMultiple;
	
	public override void Act (Agent subject)
	{
		Stage.instance.ChangeMoneyAwardPerSecond(Stage.instance.moneyAwardPerSecond*newMoneyMultiple);
	}
}
