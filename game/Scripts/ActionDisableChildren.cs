/*
 * Deactivates each direct child game object; deeper descendants are not changed themselves.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionDisableChildren")]
public class ActionDisableChildren : Action 
{	
	public override void Act (Agent subject)
	{
		foreach(Transform transform in this.transform)
			transform.gameObject.SetActive(false);
	}
}
