using UnityEngine;
using System.Collections;

[AddComponentMenu("RfM - Entities/EntityAONetGun")]
public class EntityAONetGun : EntityAcquirableObject {

    // The instantiated gun game object
    private GameObject instantiatedGunGO;

    // The instantiated backpack game object
    private GameObject instantiatedBackpackGO;

	// The currently locked-on enemy
    private AgentHunter lockedOnHunter;

    /// <summary>
    /// One shot by default. Reaching zero consumes and unequips the gun.
    /// </summary>
    private int remainingCharge = 1;

	/// <summary>
	/// Hunters farther away than this are never targeted.
	/// </summary>
	private float range = 10f;

    protected override string SpecialFXResourceName() {
        return null;
    }

	protected override string ActivationSpecialFXResourceName() {
		return "Item Effects/NetGunShootFX";
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.NetGun;
        }
    }

    public override bool gunMeshOnPlayer {
        get {
            return true;
        }
    }

	protected override void Start() {
		base.Start();
    }
	
	public override void OnUIButtonHolding(Agent sender) {
        // Unable to use in hiding
        if (sender.hidingPlace != null) {
            return;
        }
        
        // Out of ammo?
        if (remainingCharge <= 0) {
            return;
        }

        if (sender.agentType == Agent.AgentType.Player) {
            Stage.instance.didPlayerUseItem = true;
        }
		
		DoGunFiring();
    }

    public override void OnUIButtonTap(Agent sender) {
        OnUIButtonHolding(sender);
    }

    public override void AgentUpdate(Agent agent) {
    }
	
	/// <summary>
	/// Does nothing without an equipping agent or without charge. A miss costs no charge and only
	/// warns the player.
	/// </summary>
	public void DoGunFiring() {
		// Safety
		if (equippingAgent == null) {
			return;
		}

        // Out of ammo?
        if (remainingCharge <= 0) {
            return;
        }
	
		// Larger than any in-range distance, so the first visible hunter in range always replaces
		// it.
		float nearestDist = 999999f;
		Agent enemyToNet = null;

		// Picks the nearest released hunter in range and in sight; on a tie the earlier one is
		// kept. For example, visible hunters at 4 and 7 give the 4, and one at 12 is skipped at
		// range 10.
		foreach (Agent go in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
			
			// Hunter not active?
			if (!go.wasReleasedFromSpawner) {
				continue;
			}
	
			float dist = Vector3.Distance(equippingAgent.transform.position, go.transform.position);
			
			// Check distance
			if (dist <= range) {
				
				// Check line of sight
				if (dist < nearestDist && equippingAgent.IsAgentVisible(go, false)) {
					nearestDist = dist;
					enemyToNet = go;
				}
				
			}
		}


		// Visible target?
		if (enemyToNet != null) {
			// Net the enemy
			bool wasNetted = ((AgentHunter)enemyToNet).IsNetted;
			((AgentHunter)enemyToNet).Net();
			
			// Play sound effect
			if (equippingAgent.agentType == Agent.AgentType.Player) {
                if (!wasNetted) {
                    // The event fires only for a fresh netting. Netting an already netted hunter
                    // still spends a charge.
                    EntityEventListener.DistributeEvent(RFMNotifications.OnNet, "" + ((AgentHunter)enemyToNet).ToString());
                }

				AudioManager.OneShot("NetGun");
			}
			
			// Instantiate special FX
			GameObject netGo = Instantiate(Resources.Load(ActivationSpecialFXResourceName())) as GameObject;
			netGo.transform.position = instantiatedGunGO.transform.position;	//always start at equipping agent's hand (target could have moved, it must start from the gun ALWAYS)
			
			// Animate sticking to the target
			Hashtable paramsSP = new Hashtable();
			// The path ends 1.5 units above the target, covered in one second at constant speed.
			paramsSP.Add("path", new Vector3[]{instantiatedGunGO.transform.position, enemyToNet.transform.position + Vector3.up * 1.5f} );
			paramsSP.Add("moveToPath", false);
			paramsSP.Add("orienttopath", true);
			paramsSP.Add("time", 1);
			paramsSP.Add("easetype", iTween.EaseType.linear);
			iTween.MoveTo(netGo, paramsSP);
			
			// Out of charges
            remainingCharge--;
            if (remainingCharge <= 0) {

                // Reset remaining charge
                remainingCharge = 0;

                // Reset button icon information, de-equip, remove entity from game world
                ConsumeItemAndUnequip(equippingAgent);

                // Removed the willing part of the equation
                on = false;
            }
        } else {
            // Sound warning
            if (equippingAgent.agentType == Agent.AgentType.Player) {
                AudioManager.OneShot("GUIWarning");
            }
        }
	}

    /// <summary>
    /// Looks for obj_netGun and obj_netGunBackpack up to five levels below the agent.
    /// </summary>
    public override void EquipOnAgent(Agent agent) {
        // Base class equip
        base.EquipOnAgent(agent);

        // Compute the gun game object
        instantiatedGunGO = GetChildTransformOfName(agent.transform, "obj_netGun", 5).gameObject;

        // Compute the backpack game object
        instantiatedBackpackGO = GetChildTransformOfName(agent.transform, "obj_netGunBackpack", 5).gameObject;

        // Enable the gun game object
        if (instantiatedGunGO != null) {
            instantiatedGunGO.SetActive(true);
        }

        // Enable the gun backpack game object
        if (instantiatedBackpackGO != null) {
            instantiatedBackpackGO.SetActive(true);
        }
    }


    /// <summary>
    /// Same cleanup as UnequipFromAgent, except that only UnequipFromAgent also clears the agent's
    /// currentWeaponInHand.
    /// </summary>
    public override bool ConsumeItemAndUnequip(Agent agent) {

        // Disable the instantiated gun game object
        if (instantiatedGunGO != null) {
            instantiatedGunGO.SetActive(false);
        }

        // Disable the instantiated backpack game object
        if (instantiatedBackpackGO != null) {
            instantiatedBackpackGO.SetActive(false);
        }

        // Clear references
        instantiatedGunGO = null;
        instantiatedBackpackGO = null;

        return base.ConsumeItemAndUnequip(agent);
    }

    public override bool UnequipFromAgent(Agent agent) {

        // Disable the instantiated gun game object
        if (instantiatedGunGO != null) {
            instantiatedGunGO.SetActive(false);
        }

        // Disable the instantiated backpack game object
        if (instantiatedBackpackGO != null) {
            instantiatedBackpackGO.SetActive(false);
        }

        // Clear references
        instantiatedGunGO = null;
        instantiatedBackpackGO = null;
        agent.currentWeaponInHand = null;
		
        return base.UnequipFromAgent(agent);
    }
}
