/*
 * Tells a tutorial entity that its step is complete: the entity set by reference, or else the
 * first active entity whose actionCompleteFlag equals entityByCompleteFlag.
 */
using UnityEngine;

public class MenuActionFlagTutorialEntity : MenuAction
{
	public TutorialEntity entityByRef;
    public string entityByCompleteFlag;
	
    public override void Act()
	{
        if (this.entityByRef != null)
        {
            this.entityByRef.OnFunctionCompleted();
        }
        else
        {
            // Only active objects are searched; if several match, only the first one found is
            // notified, and nothing happens when none match.
            TutorialEntity[] tutEntities = FindObjectsOfType(typeof(TutorialEntity)) as TutorialEntity[];
		    foreach (TutorialEntity ntt in tutEntities)
		    {
		        if (ntt.actionCompleteFlag == this.entityByCompleteFlag)
                {
                    ntt.OnFunctionCompleted();
                    return;
                }
            }
        }
	}
}
