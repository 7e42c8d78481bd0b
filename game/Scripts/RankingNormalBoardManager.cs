/*
 * Ranking view for the normal board. On Start it writes the player's class from GetClassByPoints
 * into player data and the rank achievement counter. After each fetch it keeps highestMonthlyRank
 * as the smallest rank seen on the player's own entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Roar.DomainObjects;


public class RankingNormalBoardManager : RankingManager 
{
	protected override string currentBoard {
		get {
			return RankingManager.NORMAL_BOARD;
		}
	}
		
	protected override void Start () 
	{
		base.Start();
		
		PlayerClass pc = RankingManager.GetClassByPoints(PlayerData.instance.trypoints);

		PlayerData.instance.highestClassReached =pc.ToString();
		
		AchieveGetRank.Instance.SetCounter((int)pc);
		// PlayerPrefs.Save writes the achievement counter and the class straight to storage.
		PlayerPrefs.Save();
	}


	// use this to ensure the player's highest monthly rank.
	protected override void OnRoarFetchLeaderboardComplete(LeaderboardData data, IList<LeaderboardEntry> list)
	{
		// Add User Score to Top
		if(list.Count > 0 && list[list.Count - 1].player_id == PlayerData.instance.db_User_id)
		{
			LeaderboardEntry playerData = list[list.Count - 1];
			int hr = int.MaxValue;
			// A stored numeric rank is replaced only by a smaller one. Example: "15" becomes 9
			// after a fetch of rank 9, but stays 15 after rank 20. A non-numeric stored value is
			// always overwritten.
			if(int.TryParse(PlayerData.instance.highestMonthlyRank, out hr))
			{
				if(hr > playerData.rank)
				{
					PlayerData.instance.highestMonthlyRank = playerData.rank.ToString();
					PlayerData.instance.SavePlayerDataToPlayerPrefs();
				}
			}
			else
			{
				PlayerData.instance.highestMonthlyRank = playerData.rank.ToString();
				PlayerData.instance.SavePlayerDataToPlayerPrefs();
			}
		}
	}
}
