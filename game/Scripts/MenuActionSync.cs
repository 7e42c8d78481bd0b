/*
 * Starts a sync. When the sync finishes, it recalculates equipment stats and, if the player is
 * eligible and MyPage is loaded, starts the login bonus.
 */
using UnityEngine;

public class MenuActionSync : MenuAction
{
	public override void Act()
	{
	    Game.instance.DoSync((obj) => {
	        PlayerData.instance.CalculateEquipStats();
	        if (SyncManager.isEligibleForLoginBonus && MyPageManager.instance != null) {
	            MyPageManager.instance.StartLoginBonus();
	        }
	    }, true);
	}
}
