/*
 * Writes the current player data to PlayerPrefs each time the action runs.
 */
using UnityEngine;

public class MenuActionSavePlayerData : MenuAction
{
	public override void Act()
	{
        PlayerData.instance.SavePlayerDataToPlayerPrefs();
	}
}
