using UnityEngine;

public class EntityAOOilCan : EntityAcquirableObject {
	
	protected override string SpecialFXResourceName () {
		return null;
	}

	public override WeaponButtonIcon guiIcon {
		get {
			// JP has its own IconID
			return (Language.CurrentLanguage() == LanguageCode.JA)
					? WeaponButtonIcon.OilCanJP : WeaponButtonIcon.OilCan;
		}
	}
		
	protected override string ActivationSpecialFXResourceName () {
		return "Item Effects/Oil Can Effect";
	}

	/// <summary>
	/// The player oils the spot where they stand. A runner aims at the nearest hunter within 10
	/// units, or its own spot if there is none. Other agent types use their own position.
	/// </summary>
	public override void OnUIButtonTap(Agent sender) 
	{      
		// Unable to use in hiding
		if (sender.hidingPlace != null) {
			return;
		}

		// Equip center where sender is by default
        Vector3 targetPos = sender.transform.position;
        
        // Check for player sound effect
		if (sender.agentType == Agent.AgentType.Player) {	
			Stage.instance.didPlayerUseItem = true;
            // Play sound effect on player equipping an item
            AudioManager.OneShot("OilCan");
        } else if (sender.agentType == Agent.AgentType.Runner) {
            // Runners target the nearest pursuer, but don't really care about line-of-sight
            AgentRunner runner = (AgentRunner)sender;
            // Needed for the out parameter; the value is not used here.
            float radius = 0f;
			AgentHunter nearestHunter = runner.GetClosestHunter(10f, out radius);

			if (nearestHunter != null) {
				targetPos = nearestHunter.transform.position;
			}
		}
		
		// Instantiate the affect at the selected position
		GameObject gameObj = Instantiate(Resources.Load(ActivationSpecialFXResourceName())) as GameObject;
		gameObj.transform.position = targetPos;
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
}
