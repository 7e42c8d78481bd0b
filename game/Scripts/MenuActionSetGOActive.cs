using UnityEngine;

public class MenuActionSetGOActive : MenuAction
{
	public string objectTag = "TutorialNormalUIInputBlocker";
	public bool setActive = true;
	
	public override void Act()
	{
	    // FindWithTag only finds active objects, so it cannot reactivate a hidden object.
	    GameObject go = GameObject.FindWithTag(this.objectTag);
		if (go != null)
		{
		    go.SetActive(this.setActive);
        }
	}
}
