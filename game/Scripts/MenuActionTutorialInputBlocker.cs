/*
 * Shows or hides the tutorial input blocker's GameObject according to setActive, if a blocker
 * instance exists.
 */
using UnityEngine;

public class MenuActionTutorialInputBlocker : MenuAction
{	
	public bool setActive = true;
	
	public override void Act()
	{
		if (TutorialInputBlocker.instance != null)
		{
		    TutorialInputBlocker.instance.gameObject.SetActive(this.setActive);
        }
	}
}
