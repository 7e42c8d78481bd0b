/*
 * Instantiates the entity for each resource path and hands the resulting acquirable object
 * straight to the player, with it hidden from the acquisition ticker.
 */
using UnityEngine;

public class ActionSpawnAOAndGiveToPlayer : Action {

		public string[] resourcePaths = new string[] { "ItemAcquirableObjectPrefabs/item006sonarlarge" };
		public bool suppressSound = true;
		
    public override void Act (Agent subject)
    {

			// If the player is missing, the whole list is skipped.
			if(Stage.instance.playerAgent == null) // Ensure Player is here.... UGH.
			{
				Debug.LogError("ActionSpawnAOAndGiveToPlayer called, but the player has not yet spawned! Action Cancelled.");
				return;
			}

        
			foreach(string path in resourcePaths)
			{
				var inst = Entity.Instantiate(path);
				
				if(inst == null)
				{
					Debug.LogError("Unable to spawn AO in ActionSpawnAOAndGiveToPlayer (" + this.name + "): " + path);
					// A failed path is logged and the loop moves on, so one bad entry does not
					// stop the others.
					continue;
				}
				
				EntityAcquirableObject aob = inst.GetComponent<EntityAcquirableObject>();
				
				if(aob != null)
				{
					// Set before AgentWillAcquire so the flag is already in place when the object
					// is acquired.
					aob.showAcquiredInTicker = false;	
					aob.AgentWillAcquire(Stage.instance.playerAgent, suppressSound);
				}
				else
				{
					Debug.LogError("Instantiated Entity was not an AcquirableObject! in ActionSpawnAOAndGiveToPlayer (" + this.name + "): " + path);
				}
			}
    }
}
