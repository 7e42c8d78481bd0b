using UnityEngine;

public class EntityAOEnergyDrink : EntityAcquirableObject {
	
	public float effectDuration;
	
	protected override string SpecialFXResourceName () {
		return null;
	}

	public override WeaponButtonIcon guiIcon {
		get { return 
				(Language.CurrentLanguage() == LanguageCode.JA) 
					? WeaponButtonIcon.EnergyDrinkJP : WeaponButtonIcon.EnergyDrink;
		}
	}

	/// <summary>
	/// Hiding blocks use. Any agent gets the effectDuration boost; only the player sets the use
	/// flag and hears the sound.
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
			AudioManager.OneShot("EnergyDrink");
		}
		
		// Set information on runner sender
		sender.OnEnergyDrink(effectDuration);
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
}
