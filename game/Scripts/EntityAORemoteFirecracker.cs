using UnityEngine;

/// <summary>
/// Remote firecracker device that consumes a firecracker.
/// </summary>
public class EntityAORemoteFirecracker : EntityAcquirableObject {

    // Is the firecracker set to explode?
    private bool isReadyForDetonation;

    // The placed firecracker game object waiting for detonation
    public GameObject beforeDetonateGO;

    // Are taps temporarily ignored while the firecracker is being armed?
    private bool isTemporaryStopRespondingToTap = false;

    // The resource path to the firecracker game object before detonation
    private string beforeDetonateResourceName = "Item Effects/RemoteFirecrackerBeforeDentonate";

    protected override string ActivationSpecialFXResourceName() {
        return "Item Effects/firecracker_and_effect";
    }

	protected override string SpecialFXResourceName () {
		return null;
	}

    public override WeaponButtonIcon guiIcon {
        get {
			return WeaponButtonIcon.RemoteFirecracker;
        }
    }

    /// <summary>
    /// Keeps the weapon cover open between placing and detonating.
    /// </summary>
    public override bool AllowsWeaponCoverToAutoclose() {
        // Remote firecracker ready for detonation?
        if (isReadyForDetonation) {
            return false;
        }

		return true;
    }

    /// <summary>
    /// Works in two taps. The first places the charge and switches the button to detonate. The
    /// second, at least 0.5 s later, detonates. Taps inside that half second are ignored, so a
    /// quick double tap cannot place and detonate at once.
    /// </summary>
    public override void OnUIButtonTap(Agent sender) {
        if (sender.agentType == Agent.AgentType.Player) {
            Stage.instance.didPlayerUseItem = true;
        }

        // Comes after the use flag, so an ignored tap still counts as use.
        if (isTemporaryStopRespondingToTap) {
            return;
        }

        // Check if the user has single-tapped twice
        if (isReadyForDetonation) {
            // Play sound effect on player activating firecracker
            if (sender.agentType == Agent.AgentType.Player) {
                AudioManager.OneShot("Firecracker");
            }

            // Destroy the pre-detonate object
            Destroy(beforeDetonateGO);

            // Make active hunters react to the firecracker explosion
            foreach (Agent hunter in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
                // Only hunters that are on react.
                if (hunter.on) {
                    ((AgentHunter)hunter).FireCrackerEffect(beforeDetonateGO.transform.position, -1f);
                }
            }

            // Remove this entity from existence
            ConsumeItemAndUnequip(sender);
        } else {
            // Unable to use in hiding
            if (sender.hidingPlace != null) {
                // Hiding only blocks placing; a placed charge can still be detonated from hiding.
                return;
            }

            // Instantiate the firecracker prefab
            beforeDetonateGO = Instantiate(Resources.Load(beforeDetonateResourceName)) as GameObject;
            beforeDetonateGO.transform.position = sender.transform.position;
            GameUI.instance.ConfigureWeaponButton(WeaponButtonIcon.RemoteFirecrackerDetonate, this, iKey);

            isTemporaryStopRespondingToTap = true;
            // Invoked by method name, so the name string must match the method exactly.
            Invoke("ChangeReadyForDetonation", 0.5f);
        }
    }

    private void ChangeReadyForDetonation() {
        isReadyForDetonation = true;
        isTemporaryStopRespondingToTap = false;
    }

    /// <summary>
    /// A placed charge is removed only once it is armed. During the 0.5 s delay the flag is still
    /// false.
    /// </summary>
    public override bool UnequipFromAgent(Agent agent) {

        // If the weapon is ready for detonation, the agent should cancel their plans...
        if (isReadyForDetonation) {
            Destroy(beforeDetonateGO);
        }

        return base.UnequipFromAgent(agent);
    }
}
