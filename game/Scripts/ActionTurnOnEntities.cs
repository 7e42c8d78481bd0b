/*
 * Switches on every Entity component on each listed game object, skipping null entries. Entities
 * on child objects are left alone, since GetComponents reads only the object itself.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionTurnOnEntities")]
public class ActionTurnOnEntities : Action 
{
	public GameObject[] gameObjectsWithEntities;
	
	public override void Act (Agent subject)
	{
		if(gameObjectsWithEntities == null || gameObjectsWithEntities.Length <= 0)
			return;
		
		foreach(GameObject gameObjectWithEntities in gameObjectsWithEntities)
		{
			if(gameObjectWithEntities == null) 
				continue;
			Entity[] entities = gameObjectWithEntities.GetComponents<Entity>();
			
			if(entities == null) continue;
			
			foreach(Entity entity in entities)
				entity.on = true;
		}
	}
}
