using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityAOFreezeGun")]
public class EntityAOFreezeGun : EntityAcquirableObject {

    // The instantiated gun game object
    private GameObject instantiatedGunGO;

    // Instantiated gun particle system
    private ParticleSystem instantiatedGunPS;

    // The instantiated backpack game object
    private GameObject instantiatedBackpackGO;

    // Instantiated freezer game object (kills anything it flames)
    private GameObject instantiatedFreezerGO;

	/// <summary>
	/// -1 means not firing. Otherwise this holds the Time.time at which firing ends.
	/// </summary>
	private float stopFiringTime = -1;

	/// <summary>
	/// Seconds of firing left. Update counts it down while firing and sets it to 0 when firing
	/// ends.
	/// </summary>
	private float remainingCharge = 10f;

    protected override string SpecialFXResourceName() {
        return null;
    }

	protected override string ActivationSpecialFXResourceName() {
		return "Item Effects/FreezeGunShootSpecialFX";
	}

    public override WeaponButtonIcon guiIcon {
        get {
            return WeaponButtonIcon.FreezeGun;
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

        // Currently firing?
        if (stopFiringTime != -1) {
			return;
        }

        if (sender.agentType == Agent.AgentType.Player) {
            Stage.instance.didPlayerUseItem = true;
        }

        StartFreezeGunFiring(sender);
    }

    public override void OnUIButtonTap(Agent sender) {
        OnUIButtonHolding(sender);
    }

    public override void AgentUpdate(Agent agent) {
    }
	
	/// <summary>
	/// Needs EquipOnAgent first, because the effect is parented to instantiatedGunGO. The item is
	/// consumed at the start of firing. With 10 s of charge, firing that starts at Time.time 3
	/// stops at 13.
	/// </summary>
	public void StartFreezeGunFiring(Agent sender) {
        ConsumeItem(sender);
		
		// How long to fire?
		stopFiringTime = Time.time + remainingCharge;

        // Instantiate the special gun fx
        instantiatedGunPS = (Instantiate(Resources.Load(ActivationSpecialFXResourceName())) as GameObject).particleSystem;

        // Move this special fx to the gun effect game object
        instantiatedGunPS.transform.parent = instantiatedGunGO.transform;
        instantiatedGunPS.transform.localPosition = Vector3.zero;
        instantiatedGunPS.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        // Play and forget
        instantiatedGunPS.Play();

        // Instantiate a freezer that kills anything it touches
        instantiatedFreezerGO = new GameObject("FGFreezer", typeof(FreezeGunFreezerTrigger));
        
        // Pass it the equipping agent for reference
        FreezeGunFreezerTrigger freezer = instantiatedFreezerGO.GetComponent<FreezeGunFreezerTrigger>();
        freezer.equippingAgent = sender;

		// Destroy the freezer and the gun effect once the charge runs out
        Destroy(instantiatedFreezerGO, remainingCharge);
        // Timed to remainingCharge, the same span Update waits before it drops these references.
        Destroy(instantiatedGunPS, remainingCharge);
    }


    /// <summary>
    /// While firing, the freezer follows the equipping agent every frame. Once time is up, state is
    /// reset and the gun is unequipped and switched off.
    /// </summary>
    private void Update() {
		if (equippingAgent == null) {
			return;
		}

		if (stopFiringTime == -1) {
			return;
		}

		if (Time.time < stopFiringTime) {

			remainingCharge = stopFiringTime - Time.time;

			// Set the freezer's position & rotation to match the equipping agent
			instantiatedFreezerGO.transform.position = equippingAgent.transform.position;
			instantiatedFreezerGO.transform.rotation = equippingAgent.transform.rotation;
        } else {
			// Done shooting
			// Clear references
			instantiatedFreezerGO = null;
			instantiatedGunPS = null;
			// Must be reset before UnequipFromAgent below, which refuses while stopFiringTime is
			// not -1.
			stopFiringTime = -1;
			remainingCharge = 0f;
			
			// Reset button icon information, de-equip, remove entity from game world
			UnequipFromAgent(equippingAgent);
			
			// Removed the willing part of the equation
			on = false;
        }
    }

    /// <summary>
    /// Both named children must exist within five levels below the agent.
    /// </summary>
    public override void EquipOnAgent(Agent agent) {
        // Base class equip
        base.EquipOnAgent(agent);

        // Compute the gun game object
        instantiatedGunGO = GetChildTransformOfName(agent.transform, "obj_freezegun", 5).gameObject;

        // Compute the backpack game object
        instantiatedBackpackGO = GetChildTransformOfName(agent.transform, "obj_freezegunbackpack", 5).gameObject;

        // Enable the gun and the backpack game objects
        instantiatedGunGO.SetActive(true);
        instantiatedBackpackGO.SetActive(true);
    }

	/// <summary>
	/// Returns false while firing, so the gun stays on the agent until Update ends the charge.
	/// </summary>
	public override bool UnequipFromAgent(Agent agent) {

		// Cannot unequip if firing
		if (stopFiringTime == -1) {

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
			instantiatedGunPS = null;
			instantiatedBackpackGO = null;
		
			return base.UnequipFromAgent(agent);
		}

		return false;
	}
	
	/// <summary>
	/// Refused while firing, for the same reason as UnequipFromAgent.
	/// </summary>
	public override bool ConsumeItemAndUnequip(Agent agent) {

		// Cannot unequip if firing
		if (stopFiringTime == -1) {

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
			instantiatedGunPS = null;
			instantiatedBackpackGO = null;
		
			return base.ConsumeItemAndUnequip(agent);
		}

		return false;
	}

}
