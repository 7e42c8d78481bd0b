/*
 * Adds a configured amount, one by default, to a number-counter entity's count.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionIncreaseNumberCounter")]
public class ActionIncreaseNumberCounter : Action 
{	
	public EntityNumberCounter numberCounter;
	public int amount = 1;
	
	public override void Act (Agent subject)
	{
		numberCounter.IncreaseCount(amount);
	}
}
