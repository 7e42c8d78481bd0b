using UnityEngine;

public class EntityAOSmokeBomb : EntityAcquirableObject {
	
	protected override string SpecialFXResourceName () {
		return null;
	}
    protected override string ActivationSpecialFXResourceName () {
		// Just the name; the Item Effects/ folder is added at load time.
		return "Smoke Bomb Effect";
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.SmokeBomb;
        }
    }

    /// <summary>
    /// This also works while hiding. The player smokes their own spot. A runner aims at the nearest
    /// hunter within 10 units, or its own spot if there is none.
    /// </summary>
    public override void OnUIButtonTap(Agent sender) 
	{
		// Equip center where sender is by default
        Vector3 targetPos = sender.transform.position;
        
        // Check for player sound effect
		if (sender.agentType == Agent.AgentType.Player) 
		{
			Stage.instance.didPlayerUseItem = true;
            // Play sound effect on player equipping an item
            AudioManager.OneShot("SmokeBomb");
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
		GameObject gameObj = Instantiate(Resources.Load("Item Effects/" + ActivationSpecialFXResourceName())) as GameObject;
		gameObj.transform.position = targetPos;
		
		// Reset button icon information, de-equip, remove entity from game world
		ConsumeItemAndUnequip(sender);
	}
}
