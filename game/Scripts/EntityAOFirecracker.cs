using UnityEngine;

public class EntityAOFirecracker : EntityAcquirableObject {
	
	protected override string SpecialFXResourceName () {
		return null;
	}

    protected override string ActivationSpecialFXResourceName()
    {
        return "Item Effects/firecracker_and_effect";
    }

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.Firecracker;
        }
    }
		
	public override void OnUIButtonTap(Agent sender) 
	{
		// Unable to use in hiding
		if (sender.hidingPlace != null) {
			return;
		}
		
		if (sender.agentType == Agent.AgentType.Player) 
		{
			Stage.instance.didPlayerUseItem = true;
		}
		
		// Instantiate the activation effect
		GameObject gameObj = Instantiate(Resources.Load(ActivationSpecialFXResourceName())) as GameObject;
		
		// Move this effect to the ground in front of the player
		gameObj.transform.position = sender.transform.position;
		gameObj.transform.rotation = sender.transform.rotation;
		// Moves one unit along the sender's own facing, which places the effect just in front of
		// them.
		gameObj.transform.Translate(Vector3.forward, Space.Self);
		
		// Raycast check, stay on object
		NavMeshHit navMeshHit;
		// NavMeshAgent.Raycast returns true when the path is blocked, and the effect is then
		// pulled back to the hit point. Senders without a navAgent keep the unsnapped spot.
		if (sender.navAgent != null && sender.navAgent.Raycast(gameObj.transform.position, out navMeshHit)) {
			gameObj.transform.position = navMeshHit.position;
		}
		
		EntityFirecrackerEffect eff = gameObj.GetComponent<EntityFirecrackerEffect>();
		if (eff != null) 
		{
			// Only the player's firecracker is audible.
			if (sender.agentType == Agent.AgentType.Player) 
			{
				eff.mute = false;
			}
			else
			{
				eff.mute = true;
			}
		}
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
}
