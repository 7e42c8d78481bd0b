using UnityEngine;

[AddComponentMenu("RfM - Actions/Mission Reward System/ActionReward (base class)")]
public class ActionReward : Action {
	
	/// <summary>
	/// Subclasses change this mission's money award.
	/// </summary>
	public EntityMission mission;  // The mission this reward action is associated with.
}
