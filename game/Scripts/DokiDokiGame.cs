/*
 * Holds one login-bonus chain game. Initialize loads the player's current bonus entry, PullSuccess
 * counts good pulls in currentTier, and ClaimReward posts the rewards.
 */
using UnityEngine;

public class DokiDokiGame{
	public int currentTier;
	public LoginBonusEntry bonusData;
	
	public void Initialize(){
		bonusData = LoginBonusDataManager.GetEntryFor(PlayerData.instance.lastLoginBonusMonth, PlayerData.instance.lastLoginBonusPos);
	}
	
	/// <summary>
	/// On failure, posts only tier 0 and resets the tier. On success, posts tiers 1 through
	/// currentTier; for example, 3 posts tiers 1, 2 and 3.
	/// </summary>
	public void ClaimReward(bool isSuccess){
		if (!isSuccess){
			bonusData.DoDokiDokiBonusToPresentBox(0);
			GoogleAnalytics.ReportObtainedItemInLoginBonus("LoginBonusFailed");
			currentTier = 0;
		}else if(isSuccess){
			for (int i = 1; i <= currentTier; ++i){
				bonusData.DoDokiDokiBonusToPresentBox(i);
				GoogleAnalytics.ReportObtainedItemInLoginBonus("LoginBonusTier"+i);
			}
		}
	}
	
	public void PullSuccess(){
		++currentTier;
	}
}
