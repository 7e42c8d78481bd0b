/*
 * Rebuilds the tutorial starter inventory. Do loads the male or female starter pack and deletes
 * owned items with the pack's keys and all eight raffle and stage keys. It then grants the pack
 * again plus the chosen extras, and equips either the pack or the extras depending on
 * wearingRaffleSet. Presents from addPresents are added. Saves are held back with
 * delayPlayerPrefsSave and written once at the end, and the step completes a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialEntitySetupInventory : TutorialEntity {
	
	// the exclusive to raffle ikeys
	public const string maleHairFromRaffle = "hair041soft73orange";
	public const string maleTopFromRaffle = "tops027downjacketagray";
	public const string maleBottomFromRaffle = "bottoms067jerseyblue";
	public const string maleShoesFromStage = "shoes002white";
	public const string femaleHairFromRaffle = "hair019bobmeshbrown";
	public const string femaleTopFromRaffle = "tops052knitsweaterblue";
	public const string femaleBottomFromRaffle = "bottoms041buggypantsblue";
	public const string femaleShoesFromStage = "shoes002white";
	
	public bool hasRaffleHair;
	public bool hasRaffleTop;
	public bool hasRaffleBottom;
	public bool hasStageShoes;
	public bool wearingRaffleSet;
	
	public string[] addPresents;

	protected override IEnumerator Do(){
		LocalTask sp = PlayerData.instance.characterIsMale? LocalTaskDatabase.Instance.GetItem("male_starterpack"):
										LocalTaskDatabase.Instance.GetItem("female_starterpack");
										
		List<string> additionalItems = new List<string>();
		
		if (hasRaffleHair){
			additionalItems.Add(PlayerData.instance.characterIsMale? maleHairFromRaffle:femaleHairFromRaffle);
		}
		if (hasRaffleTop){
			additionalItems.Add(PlayerData.instance.characterIsMale? maleTopFromRaffle:femaleTopFromRaffle);
		}
		if (hasRaffleBottom){
			additionalItems.Add(PlayerData.instance.characterIsMale? maleBottomFromRaffle:femaleBottomFromRaffle);
		}
		if (hasStageShoes ){
			additionalItems.Add(PlayerData.instance.characterIsMale? maleShoesFromStage: femaleShoesFromStage);
		}
		
		List<string> all = new List<string>();
		all.AddRange(sp.itemRewardIds);
		all.AddRange(additionalItems);
		
		PlayerData.instance.delayPlayerPrefsSave = true;
		
		foreach(string ikey in sp.itemRewardIds){
			PlayerData.instance.DeleteItemsByIkey(ikey);
		}
		
		// Keys of both sexes are removed, so items from the other sex's set do not remain.
		string[] allOthers = new string[]{maleHairFromRaffle, femaleHairFromRaffle, 
			maleTopFromRaffle, femaleTopFromRaffle,
			maleBottomFromRaffle, femaleBottomFromRaffle,
			maleShoesFromStage, femaleShoesFromStage };
		
		foreach(string ikey in allOthers){
			PlayerData.instance.DeleteItemsByIkey(ikey);
		}
		
		foreach(string ikey in sp.itemRewardIds){
			PlayerData.instance.delayPlayerPrefsSave = true;
			ItemDataInstance equipInstance = PlayerData.instance.GrantItem(ikey);
			if (equipInstance != null){
				// Face items from the pack are equipped even when the raffle set is worn.
				if (equipInstance.type == ItemType.Face){
				   	PlayerData.instance.equipment.Equip(equipInstance, ItemType.Face);
				}
				if (!wearingRaffleSet){
					PlayerData.instance.delayPlayerPrefsSave = true;
					PlayerData.instance.equipment.Equip(equipInstance, equipInstance.type);
				}
			}
		}
		
		foreach(string ikey in additionalItems){
			PlayerData.instance.delayPlayerPrefsSave = true;
			ItemDataInstance equipInstance = PlayerData.instance.GrantItem(ikey);
			// Extras are equipped only with wearingRaffleSet. For example, hasRaffleTop plus
			// wearingRaffleSet equips the raffle top, while the pack's items stay unequipped apart
			// from Face.
			if (equipInstance != null && wearingRaffleSet){
				PlayerData.instance.delayPlayerPrefsSave = true;
				PlayerData.instance.equipment.Equip(equipInstance, equipInstance.type);
			}
		}
		
		foreach(string ikey in addPresents){
			PlayerData.instance.GrantPresentBox(ikey, "TutorialPresent", null);	
		}
		
		// Clearing the flag before the explicit save writes all the changes above in one save.
		PlayerData.instance.delayPlayerPrefsSave = false;
		
		PlayerData.instance.SavePlayerDataToPlayerPrefs();
		
		// MyPageManager may be absent from the scene, hence the check.
		if (MyPageManager.instance != null)
			MyPageManager.instance.UpdateGiftBadge();
		
		yield return null;
		
		OnFunctionCompleted();
	}
}
