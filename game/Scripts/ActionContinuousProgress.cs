/*
 * Fires triggerOn100Percent once per acting run of the continuous base class. In interval mode it
 * fires on the first interval. Otherwise it fires when the accumulated fraction, also shown on the
 * optional progress bar, reaches 1.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionContinuousProgress")]
public class ActionContinuousProgress : ActionContinuous {

    public UIProgressBar progressBarDisplay;
    public Action triggerOn100Percent;
		
		private bool effected = false;
    public override void DoEffect()
    {
		if (actOnIntervals)
			{
				if (!effected)
				{
					effected = true;
					triggerOn100Percent.Act(actingAgent);
				}
			}
			else
			{
		// The base Update adds deltaTime divided by intervalSeconds, so with intervalSeconds 3 the
		// trigger fires after 3 seconds of continuous acting.
		float t = Mathf.Clamp01(accumulator);

				if (progressBarDisplay != null)
					progressBarDisplay.Value = t;
			
			if(t >= 1 && !effected)
			{
				effected = true;
				triggerOn100Percent.Act(actingAgent);
			}
			}

    }

    public override void ResetEffect()
    {
				effected = false;
		}
}
