using UnityEngine;

public class EntityAOMissionArrow : EntityAcquirableObject {
	
	public float effectDuration;
	
	protected override string SpecialFXResourceName () {
		return null;
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.MissionArrow;
        }
    }

    /// <summary>
    /// Hiding blocks use. Any agent's use passes effectDuration to the stage, not just the
    /// player's.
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
		
		// Add arrow time
		Stage.instance.AddMissionArrowTime(effectDuration);
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
	
}
