/*
 * Either sets a map status entity's state index directly, advances it by value with wrap-around,
 * or only re-runs the change action collections for the current index.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionSetMapStateIndex")]
public class ActionSetMapStateIndex : Action 
{
	public EntityMapStatus entityMapStatus;
	public bool doIncrement;
	public bool isChangeActionOnly;
	
	public int value;
	
	public override void Act (Agent subject)
	{	
		if(entityMapStatus == null)
		{
			return;
		}
		
		if(isChangeActionOnly)
		{
			entityMapStatus.ExecOnChangedActionCollections(entityMapStatus.CurrentStateIndex);
		}
		else if(doIncrement)
		{
			int val = entityMapStatus.CurrentStateIndex + value;
			
			// Wraps the index past the end of the state list; with 4 states, index 3 plus 2 gives
			// 5, which becomes 1.
			while(entityMapStatus.StateList.Length <= val)
			{
				val -= entityMapStatus.StateList.Length;
			}
			
			entityMapStatus.SetMapStateIndex(val);
		}
		else
		{
			entityMapStatus.SetMapStateIndex(value);
		}
	}
}
