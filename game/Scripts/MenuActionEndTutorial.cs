/*
 * Finishes the tutorial. On the first completion it queues starter currency and items in the
 * present box and records the tutorial stage as cleared; on every run it marks the tutorial done,
 * saves and loads MyPage.
 */
using UnityEngine;

public class MenuActionEndTutorial : MenuAction
{
	public override void Act()
	{
	    // The grants sit inside this check so running the action again gives nothing twice, while
	    // the flags below are still set on every run.
	    if (!PlayerData.instance.doneTutorial) 
	    {
	        PlayerData pd = PlayerData.instance;
	        // Each grant call adds one entry, so the repeated lines give three of each of the
	        // first two item keys and one of the last.
	        pd.GrantPresentBoxCurrency(CurrencyType.Terra, 5, "TutorialPresent", null);
	        pd.GrantPresentBoxCurrency(CurrencyType.TerraGachaPrepaid, 3, "TutorialPresent", null);
	        pd.GrantPresentBox("item012freezergun", "TutorialPresent", null);
	        pd.GrantPresentBox("item012freezergun", "TutorialPresent", null);
	        pd.GrantPresentBox("item012freezergun", "TutorialPresent", null);
	        pd.GrantPresentBox("item003energyinfinity", "TutorialPresent", null);
	        pd.GrantPresentBox("item003energyinfinity", "TutorialPresent", null);
	        pd.GrantPresentBox("item003energyinfinity", "TutorialPresent", null);
	        pd.GrantPresentBox("item016arrowlarge", "TutorialPresent", null);
	        // Scans every stage and records a clear for any stage whose unityLevelName is the
	        // tutorial level.
	        foreach (StageData sd in StagesDatabase.Instance.Stages)
	        {
	            if (sd.unityLevelName == "Shibuya1Tutorial")
	            {
	                pd.OnPlayerClearedStage(sd, 0, 0, 0, 0, StageResultLevel.bronze, 0.1f);
	            }
	        }
	        if (MyPageManager.instance != null)
	            MyPageManager.instance.UpdateGiftBadge();
	    }
		    
	    PlayerData.instance.doneTutorial = true;
	    PlayerData.instance.doneTutorialDateTime = SyncManager.currentDateTimeInGame;
	    // Stores the login count at completion, alongside the completion time set on the line
	    // above.
	    PlayerData.instance.totalDailyLoginAtDoneTutorial = PlayerData.instance.totalDailyLogin;
	    SyncManager.instance.isEligibleForNewLoginBonus = true;
	    PlayerData.instance.tutorialInProgress = false;
	    // Set to false before SavePlayerDataToPlayerPrefs runs, so the save sees the flag already
	    // cleared.
	    PlayerData.instance.delayPlayerPrefsSave = false;
	    PlayerData.instance.SavePlayerDataToPlayerPrefs();

	    LevelLoader.LoadLevel("MyPage", true);
	}
}
