/*
 * Tells the stage to run its timer-based stage-success handling immediately.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionRunClearByTimerLogic")]
public class ActionRunClearByTimerLogic : Action {

    public override void Act (Agent subject)
    {
				Stage.instance.OnStageSuccessTimerManually();
    }
}
