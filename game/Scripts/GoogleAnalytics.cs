using UnityEngine;
using System.Linq;

//A work in progress port of GoogleAnalyticsAppBindingCompact.cs for Simple Mover
public class GoogleAnalytics
{
	
	public static void NewAccountCreated(string userName)
	{
		// Label is the user name, so each account gets its own event row.
		GANBinding.TrackEvent("アカウント", "作成", userName); //Account - New - userName
	}
	
	public static void ReportLogins()
	{
		int consecutiveLogins = AchieveLoginConsecutively.Instance.Counter;
		int totalDailyLogins = PlayerData.instance.totalDailyLogin;
		// Consecutive and total login counts go as the event value, each under its own action.
		GANBinding.TrackEvent("ログイン", "連続", PlayerData.instance.db_Username, consecutiveLogins); //Login - Concescutive(Int) - db_Username - loginCounter
		GANBinding.TrackEvent("ログイン", "合計", PlayerData.instance.db_Username, totalDailyLogins); //Login - Total - db_Username - totalDailyLogins
	}
	
	
	//Handle the first purchase to get more information from analytics
	private static void ReportPurchase(string category, string item)
	{
		//Ignore item purchased that is empty
		if(string.IsNullOrEmpty(item))
		{
			return;
		}
		
		//Get the number of IAPs made so far
		int inAppPurchasesCounter = PlayerPrefs.GetInt("InAppPurchasesCounter" /*key*/);
		
		//First time IAP
		if(inAppPurchasesCounter == 0)
		{
			// Only the first purchase on this device gets the marked category, so first buys can
			// be filtered apart.
			category = category + " (初めて)";
		}
		
		//Increment the number of IAPs made
		++inAppPurchasesCounter;
		
		//Save to disk
		PlayerPrefs.SetInt("InAppPurchasesCounter" /*key*/, inAppPurchasesCounter);
		// Saved at once so the count is not lost if the app is killed before Unity saves on quit.
		PlayerPrefs.Save();
		
		GANBinding.TrackEvent(
			category, /*Category (e.g. “Item Purchase”)*/
			item, /*Action (e.g. “Item_Soldier03“)*/
			PlayerData.instance.db_Username, /*Label (e.g. “DefaultRoar_AccountName“)*/
			inAppPurchasesCounter /*Value (e.g. “0″)*/
			);
	}

	public static void ReportItemSold(string item)
	{
		GANBinding.TrackEvent("売却", item, PlayerData.instance.db_Username); //Sold - userCurrentItem - db_Username
	}

	public static void ReportItemPurchase(string item)
	{
		ReportPurchase("課金-ショップ", item); //Purchase - Shop -userCurrentItem
	}

	public static void ReportLunaTerraExchange()
	{
		ReportPurchase("課金", "ルナーテラ交換"); //Purchase - IAP - 100テラにルナーテラ交換
	}

	public static void ReportFreeRaffle(string item)
	{
		ReportPurchase("課金-無料ガチャ", item); //Price - Item Purchase - Free Raffle - userCurrentItem
	}

	public static void ReportTerraRaffle(string item)
	{
		ReportPurchase("課金-テラガチャ", item); //Price - Item Purchase - Terra Raffle - userCurrentItem
	}

	public static void ReportLunaRaffle(string item)
	{
		ReportPurchase("課金-ルナガチャ", item); //Price - Item Purchase - Luna Raffle - userCurrentItem
	}

	public static void ReportObtainedItemInLoginBonus(string item)
	{
		ReportPurchase("課金-ログインボーナス", item); //Categories - Item Purchase - logged in Bonus - userCurrentItem
	}

	public static void ReportSpentTerraOnContinues(int amount)
	{
		//$ used as amount so we can add filters, float adds in random decimal places
		GANBinding.TrackEvent("コンティニューでテラ消費", amount + "テラ", PlayerData.instance.db_Username); //Category Terra Spent On Continues - $$$ - userCurrentItem
	}

	public static void ReportObtainedItemInStage(string world, string stageObjectName, string item)
	{
		// Category holds world and stage, e.g. "ステージに獲得:W1_S2", so each stage is reported apart.
		GANBinding.TrackEvent("ステージに獲得:" + world + "_" + stageObjectName, item, PlayerData.instance.db_Username); //Category MapGetting:Mapname-Stage - userCurrentItem - userCurrentItem
	}

	public static void ReportConsumedItemInStage(string world, string stageObjectName, string item)
	{
		GANBinding.TrackEvent("ステージに消費:" + world + "_" + stageObjectName, item, PlayerData.instance.db_Username); //Category MapSpends:Mapname-Stage - userCurrentItemID - userCurrentItemID
	}

	public static void ReportStageResigned(string world, string stageObjectName, int secondsElapsed)
	{
		GANBinding.TrackEvent("ステージ失敗", world + "_" + stageObjectName, PlayerData.instance.db_Username, secondsElapsed); //Category DefeatMap - combination of World and Map Name - secondsElapsed
	}

	public static void ReportStageClearedTimer(string world, string stageObjectName)
	{
		GANBinding.TrackEvent("ステージクリアー", world + "_" + stageObjectName, PlayerData.instance.db_Username); //Category ClearMap-Time - combination of World and Map Name - 0
	}

	public static void ReportStageClearedSurrender(string world, string stageObjectName, int secondsElapsed)
	{
		//I can only add seconds when using a label, no timer suppport
		GANBinding.TrackEvent("ステージ自首", world + "_" + stageObjectName, PlayerData.instance.db_Username, secondsElapsed);  //Category ClearMap-Time-Suicide - combination of World and Map Name - Seconds elapsed
	}
}
