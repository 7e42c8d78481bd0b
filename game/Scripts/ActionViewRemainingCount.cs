/*
 * Shows a remaining-count alert, but only when the counter is at or below maxCount.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/Scetionally Actions/View Remaining Count")]
public class ActionViewRemainingCount : Action
{

    public EntityNumberCounter numberCounter;
	public int maxCount;
	
	public override void Act (Agent subject)
    {
			if(numberCounter == null)
            return;

				
			if (numberCounter.count <= maxCount)
			{
				// The arguments are the count and its gap to maxCount: a count of 3 with maxCount
				// 10 gives 3 and 7.
				InGameFormattedAlertView.Display("HunterRemainsTitle1", new string[] { numberCounter.count.ToString(), ((maxCount - numberCounter.count).ToString()) }, 6.0f);
            }
        }
    }
