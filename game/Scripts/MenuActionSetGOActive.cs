using UnityEngine;

public class MenuActionSetGOActive : MenuAction
{
	public string objectTag = "TutorialNormalUIInputBlocker";
	public bool setActive = true;
	
	public override void Act()
	{
	    GameObject go = GameObject.FindWithTag(this.objectTag);
	    // FindWithTag only finds active objects, so a hidden object is looked for among all objects.
	    if (go == null)
	    {
	        foreach (GameObject candidate in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
	        {
	            if (candidate.tag == this.objectTag)
	            {
	                go = candidate;
	                break;
	            }
	        }
	    }
		if (go != null)
		{
		    go.SetActive(this.setActive);
        }
	}
}
