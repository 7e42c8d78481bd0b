using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityAOMoneyPickup")]
public class EntityAOMoneyPickup : EntityAcquirableObject {
	
	// How much money to award when picked up
	public int moneyAwardAmount = 100;
	
	protected override string SpecialFXResourceName () {
		return null;
	}
	
	/// <summary>
	/// The base acquisition runs first, then the award. The stage is paid whichever agent picks
	/// this up.
	/// </summary>
	protected override void OnAcquiredByAgent(Agent agent, bool suppressSound = false) {
		// Must include arguments. 
		base.OnAcquiredByAgent(agent, suppressSound);
		
		// Award the specified money amount
		Stage.instance.AwardMoney(moneyAwardAmount);
	}
}
