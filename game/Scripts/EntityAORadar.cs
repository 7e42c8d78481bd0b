using UnityEngine;

public class EntityAORadar : EntityAcquirableObject {
	
	public float effectDistance;
	
	protected override string SpecialFXResourceName () {
		return null;
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.Radar;
        }
    }

    /// <summary>
    /// Unlike most items, this works while hiding. The sonar UI is reconfigured whichever agent
    /// uses it.
    /// </summary>
    public override void OnUIButtonTap(Agent sender) 
	{
		if (sender.agentType == Agent.AgentType.Player) 
		{
			Stage.instance.didPlayerUseItem = true;
			AudioManager.OneShot("Radar");
		}
		
		// Update the sonar range
		GameUI.instance.ConfigureSonarUI(effectDistance);

		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
	
}
