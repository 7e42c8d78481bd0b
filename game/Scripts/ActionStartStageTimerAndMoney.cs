/*
 * Starts the stage's main run-for-money timer when acted.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionStartStageTimerAndMoney")]
public class ActionStartStageTimerAndMoney : Action {

    public override void Act (Agent subject)
    {
			Stage.instance.StartRunForMoneyMainTimer();
    }
}
