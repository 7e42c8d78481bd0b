/*
 * Puts one acquirable object into a new slot of a container picked at random from a list, and can
 * also replace that container's random-award cap.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionAddObjectToRandContainer")]
public class ActionAddObjectToRandContainer : Action 
{	
	public EntityAcquirableObject acquirableObject;
	public EntityContainerLocal[] containers;
	public int destContainerNewMaxRandomAwards=-1;
	
	
	public override void Act (Agent subject)
	{
		if(acquirableObject == null)
			return;
		if(containers == null || containers.Length <= 0)
			return;
		
		// The integer overload of Random.Range excludes its upper bound, so with three containers
		// the index is 0, 1 or 2.
		int index = UnityEngine.Random.Range(0, containers.Length);
		containers[index].CreateNewSlot(acquirableObject);
		
		// The default of -1 leaves the cap as it was; zero or any larger value replaces it.
		if(destContainerNewMaxRandomAwards >= 0)
			containers[index].maxRandomAwardsToGive = destContainerNewMaxRandomAwards;
	}
}
