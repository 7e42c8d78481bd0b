/*
 * Gives a spawner a new timer duration; nothing happens if no spawner is set or the spawner
 * reports it is done.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionChangeSpawnTimer")]
public class ActionChangeSpawnTimer : Action 
{	
	public EntitySpawn spawner;
	public float newDuration;
	
	public override void Act (Agent subject)
	{
		if(spawner == null)
			return;
		if(spawner.IsDone())
			return;
		
		spawner.SetNewTimerDuration(newDuration);
	}
}
