using UnityEngine;

public class EntityAODoppelganger : EntityAcquirableObject {
	
	protected override string SpecialFXResourceName () {
		return null;
	}
	
	protected override string ActivationSpecialFXResourceName () {
		return "Item Effects/Doppelganger Effect";
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.Doppelganger;
        }
    }

	/// <summary>
	/// Does nothing while the sender is hiding. Otherwise the effect spawns where the sender
	/// stands, and the item is spent on the same tap.
	/// </summary>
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
		
		// Instantiate the activation effect at the sender's position
		Vector3 tapPos = sender.transform.position;
		Instantiate(Resources.Load(ActivationSpecialFXResourceName()), tapPos, new Quaternion());
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
}
