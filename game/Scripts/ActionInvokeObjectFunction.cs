/*
 * Calls a named method on a chosen script after methodInvokeDelay seconds, using Unity's Invoke;
 * with no script set, nothing happens.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionInvokeObjectFunction")]
public class ActionInvokeObjectFunction : Action 
{	
	public MonoBehaviour scriptWithMethodToInvoke;
	public float	methodInvokeDelay;
	public string	methodToInvoke;
	
	public override void Act (Agent subject)
	{
		if(scriptWithMethodToInvoke == null)
			return;
		
		scriptWithMethodToInvoke.Invoke(methodToInvoke, methodInvokeDelay);
	}
}
