/*
 * Holds one lazily created game-wide state object: the active level and stage names, sync flags,
 * and a database version string kept in PlayerPrefs. DoSync blocks UI input and, if asked, first
 * checks the connection through SyncManager; it then hands off to FinishSync, which runs the
 * server/local data sync. When that sync finishes, input is unblocked, any MyPageManager or
 * ShopManager in the scene is refreshed, and the caller learns the result through OnComplete or is
 * sent back to the Title scene.
 */
using UnityEngine;

public class Game
{
	private static Game _instance = null;
	private string _activeUnityLevelName = string.Empty;
	private string _activeStageName = "Unknown";
	public bool needSync = false;
	public bool fullSyncAfterNews=false;
	public bool fullSyncAfterGacha=false;
	public bool fullSyncAfterChainGame=false;
	
	public bool activeUnityLevelLoadedFromMenu = false;
	
	private Game()
	{
		Initialize();
	}
	
	/// <summary>
	/// The constructor is private, so this getter is the only way to get a Game; it creates the
	/// object on first access.
	/// </summary>
	public static Game instance
	{
		get{
			if(_instance == null)
				_instance = new Game();
			return _instance;
		}
	}
	
	public string activeUnityLevelName
	{
		get{ return _activeUnityLevelName; }
		set{ _activeUnityLevelName = value; }
	}
	
	public string activeStageName
	{
		get{ return _activeStageName; }
		set{ _activeStageName = value; }
	}
	
	/// <summary>
	/// The lookup key joins both names, e.g. level "Forest" and stage "Stage1" give "ForestStage1".
	/// </summary>
	public StageData activeStageData
	{
		get { return StagesDatabase.Instance.GetEntity(_activeUnityLevelName + _activeStageName); }
	}
	
	/// <summary>
	/// The setter calls PlayerPrefs.Save right away, so the version is written to storage at once.
	/// </summary>
	public static string DBVersion
	{
		get{
			return PlayerPrefs.GetString("DBVersion");
		}
		
		set{
			PlayerPrefs.SetString("DBVersion", value);
			PlayerPrefs.Save();
		}
	}
	
	public void Initialize()
	{

	}
	
    public void DoSync(System.Action<bool> OnComplete = null, bool doMaintenanceCheck = false)
	{
		// Input stays blocked until FinishSync's callback or the notReachable branch below turns
		// it back on.
		UIManager.instance.blockInput = true;

        if (doMaintenanceCheck)
        {
            SyncManager.instance.CheckInternetConnection(new System.Action<RFMConnectStatus>(
                (status) =>
                {
                    if (status == RFMConnectStatus.success)
                    {
                        FinishSync(OnComplete, doMaintenanceCheck);
                    }
                    else if (status == RFMConnectStatus.maintenance)
                    {
                        // During maintenance the game goes to the Title scene and OnComplete is
                        // not invoked.
                        Application.LoadLevel("Title");
                    }
                    else if (status == RFMConnectStatus.notReachable)
                    {
                        // With no network, the sync is skipped and the caller gets false.
                        needSync = false;
                        UIManager.instance.blockInput = false;

                        if (OnComplete != null)
                        {
                            OnComplete.Invoke(false);
                        }
                    }
                }));
        }
        else
        {
            FinishSync(OnComplete, doMaintenanceCheck);
        }
		
    }

    void FinishSync(System.Action<bool> OnComplete = null, bool doMaintenanceCheck = false)
    {
        SyncManager.instance.SyncDataBetweenServerAndLocal(new System.Action<bool>(
            (p) =>
            {
                UIManager.instance.blockInput = false;

                if (p)
                {
                    needSync = false;

                    // Screens are refreshed only when their manager exists in the loaded scene.
                    MyPageManager mpm = GameObject.FindObjectOfType<MyPageManager>();
                    if (mpm != null)
                    {
                        PlayerData.instance.CalculateEquipStats();
                        mpm.DisplayInfo();
                        mpm.UpdateGiftBadge();
                    }

                    // shop manager
                    ShopManager shopMgr = GameObject.FindObjectOfType<ShopManager>();
                    if (shopMgr != null)
                    {
                        shopMgr.UpdateCurrencyText();
                    }

                    // After a checked sync, a stored database version newer than the supported
                    // maximum sends the game to Title instead of reporting success.
                    if (doMaintenanceCheck && SyncManager.IsANewerThanB(Game.DBVersion, SyncManager.maxDatabaseVersionSupported))
                    {
                        Application.LoadLevel("Title");
                    }
                    else if (OnComplete != null)
                    {
                        OnComplete.Invoke(true);
                    }
                }
                else
                {
                    // When the sync fails because the stored credentials are flagged invalid, the
                    // game returns to Title, unless Title is already loaded, and does not invoke
                    // the callback.
                    if (PlayerData.instance.db_credentials_invalid)
                    {
                        // if we have reset / inherited, we'll load the title
                        if (Application.loadedLevelName != "Title")
                        {
                            Application.LoadLevel("Title");
                        }
                    }
                    else if (OnComplete != null)
                    {
                        OnComplete.Invoke(false);
                    }
                }
            }), null);
    }
}
