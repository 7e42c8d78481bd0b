/*
 * Defines the abstract contract for the player's third-person controller: animation clips, control
 * switches, movement speeds, sprint power, stamina limits and rates, UI button callbacks, save and
 * load, and a sprint query. The public ForceMove fields hold a timed move from a start position to
 * an end position, together with their own flags.
 */
using UnityEngine;

public abstract class PlayerController3rdPerson : MonoBehaviour, IAgentInteractTarget {

	public bool ForceMoveInited;
	public bool ForceMoveTurnAroundToLast;
	public float ForceMoveTimeStart;
	public float ForceMoveDuration;
	public Vector3 ForceMovePosStart;
	public Vector3 ForceMovePosEnd;

	public abstract AnimationClip idleAnimation { get; set; }

	public abstract AnimationClip walkAnimation { get; set; }

	public abstract AnimationClip runAnimation { get; set; }

	public abstract bool controlEnabled { get; set; }
	
	public abstract bool controlEnabledLDCF { get; set; }
	
	public abstract float playerSprintPower { get; }

	public abstract float staminaMaxTime { get; }

	public abstract float staminaDrainRate { get; }

	public abstract float staminaRefillRate { get; }

	public abstract void OnUIButtonHolding(Agent sender);

	public abstract void OnUIButtonTap(Agent sender);

	public abstract float walkSpeed { get; }

	public abstract float runSpeed { get; }

	public abstract float sprintSpeed { get; }

	public abstract void LoadGameData(ES2Reader es2reader);

	public abstract void SaveGameData(ES2Writer es2writer);

	public abstract bool GetIsSprinting();
}
