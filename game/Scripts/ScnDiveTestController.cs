/*
 * Debug entry scene with buttons that jump to other scenes and to single stages. Awake sets up the
 * analytics binding and the news, login bonus, shop and stage data. Start then runs an internet
 * check, and its callback starts a sync. With a connection, a device with no saved "name"
 * preference gets a database-only sync, and one that has it gets a full server and local sync;
 * both callbacks record the outcome in private flags. OnGUI draws the buttons on each GUI pass,
 * and two toggles expand rows of five stage buttons.
 */
using UnityEngine;

public class ScnDiveTestController : MonoBehaviour
{
	#region Private Fields
	private bool _syncAttempted = false;
	private bool _syncSucceeded = false;
	private bool _internetAvailable = false;
	private RFMConnectStatus _lastRFMServerStatus;
	private bool _killswitchIsActive = false;
	/// <summary>
	/// Toggled by the Edo Challenge and "&lt;&lt;" buttons; while true, the first row shows the
	/// five EdoVillage1 stage buttons.
	/// </summary>
	private bool _showEdoVillage = false;
	/// <summary>
	/// Same toggle for the Edo Story row, which loads stages of EdoVillageStory1.
	/// </summary>
	private bool _showEdoVillageStory = false;
	#endregion

	#region Private Methods
	void Awake()
	{
		Debug.Log("{ScnDiveTestController::Awake}");

		GANBinding.InitializeGAN("UA-XXXXXXXX-X", "逃走中", 30);

		NewsDataManager.Initialize();
		LoginBonusDataManager.Initialize();
		ShopDataManager.Initialize();
		StagesDatabase.Initialize();
	}

	void Start()
	{
		Debug.Log("{ScnDiveTestController::Start}");

		StartCoroutine(SyncManager.instance.DoCheckInternetConnection(CheckInternet_Callback));
	}

	void OnGUI()
	{
		Debug.Log("{ScnDiveTestController::OnGUI}");
		
		if (GUI.Button(new Rect(50, 50, 240, 90), "> MyPage"))
		{
			LevelLoader.LoadLevel("MyPage", true);
		}
		
		if (GUI.Button(new Rect(300, 50, 240, 90), "> Strongest"))
		{
			StrongestPlayer();
		}
		
		if (GUI.Button(new Rect(50, 200, 240, 90), "> Sibuya1"))
		{
			LevelLoader.LoadLevel("Shibuya1", true);
		}
		
		if (GUI.Button(new Rect(300, 200, 240, 90), "> sugoroku" ))
		{            
			LevelLoader.LoadLevel("TestMenu",true);
		}
		
		GUILayout.BeginArea (new Rect(50, 350, 1000, 1000));
		
		GUILayout.BeginHorizontal();
		
		int itemButtonHeight = 80;
		// Shared by every row button: at least 80 pixels tall and sized to its label instead of
		// stretched to the row width.
		GUILayoutOption[] itemButtonOptions = { GUILayout.MinHeight( itemButtonHeight ), GUILayout.ExpandWidth(false) };
		
		// The same slot draws either "<<" or the row name, and both flip the flag, so one button
		// opens and closes the row.
		if( _showEdoVillage )
		{
			if( GUILayout.Button( "<<", itemButtonOptions ) )
			{
				_showEdoVillage = ( ! _showEdoVillage );
			}
		}
		else
		{
			if( GUILayout.Button("Edo Challenge", itemButtonOptions ) )
			{
				_showEdoVillage = ( ! _showEdoVillage );
			}
		}
		
		GUILayout.Space(20);
		
		if( _showEdoVillage )
		{
			if( GUILayout.Button( "Stage_1", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillage1", "Stage_1", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_2", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillage1", "Stage_2", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_3", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillage1", "Stage_3", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_4", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillage1", "Stage_4", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_5", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillage1", "Stage_5", true);
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		
		if( _showEdoVillageStory )
		{
			if( GUILayout.Button( "<<", itemButtonOptions ) )
			{
				_showEdoVillageStory = ( ! _showEdoVillageStory );
			}
		}
		else
		{
			if( GUILayout.Button("Edo Story", itemButtonOptions ) )
			{
				_showEdoVillageStory = ( ! _showEdoVillageStory );
			}
		}
		
		GUILayout.Space(20);
		
		if( _showEdoVillageStory )
		{
			if( GUILayout.Button( "Stage_1", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillageStory1", "Stage_1", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_2", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillageStory1", "Stage_2", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_3", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillageStory1", "Stage_3", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_4", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillageStory1", "Stage_4", true);
			}
			
			GUILayout.Space(20);
			
			if( GUILayout.Button( "Stage_5", itemButtonOptions ) )
			{
				LoadGameStage("EdoVillageStory1", "Stage_5", true);
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}

	void Update()
	{
	}

	private void StrongestPlayer()
	{
	}
	
	/// <summary>
	/// The chosen stage reaches the next scene through Game.instance: level name, stage name and
	/// menu flag are set first, then the stored level name is loaded.
	/// </summary>
	private void LoadGameStage(string unityLevelName, string stageName, bool unityLevelLoadedFromMenu)
	{
		Game.instance.activeUnityLevelName = unityLevelName;
		Game.instance.activeStageName = stageName;
		Game.instance.activeUnityLevelLoadedFromMenu = unityLevelLoadedFromMenu;

		LevelLoader.LoadLevel( Game.instance.activeUnityLevelName );
	}

	public void OnStartBtnTapped( object sender ) {
		Debug.Log( "{ScnDiveTestController::OnStartBtnTapped}" );
		LevelLoader.LoadLevel( "Shibuya1", true );
	}
	
	private void CheckInternet_Callback(RFMConnectStatus status)
	{
		_lastRFMServerStatus = status;
		
		// Only success starts a sync; any other status marks the internet unavailable, clears
		// _syncAttempted and starts nothing.
		if (status == RFMConnectStatus.success)
		{
			_internetAvailable = true;
			
			//Check to see if they already have an account. If they don't, then we only partial sync the Databases, not the user's locally saved files.
			if (!PlayerPrefs.HasKey("name"))
			{
				SyncManager.instance.SyncDatabasesOnly(PartialSyncCallback);
			}
			else
			{
				SyncManager.instance.SyncDataBetweenServerAndLocal(FullSyncCallback, null);
			}
		}
		else
		{
			_internetAvailable = false;
			_syncAttempted = false;
		}
	}
	
	private void PartialSyncCallback(bool p)
	{
		_syncAttempted = true;
		
		// A database version newer than the highest supported one sets the killswitch and returns
		// before the result is recorded, so _syncSucceeded keeps its earlier value.
		if (SyncManager.IsANewerThanB(Game.DBVersion, SyncManager.maxDatabaseVersionSupported))
		{
			_killswitchIsActive = true;
			return;
		}
		
		if (p)
		{
			_syncSucceeded = true;
			Debug.Log("SYNC SUCCESSFULL");
		}
		else
		{
			_syncSucceeded = false;
			Debug.Log("SYNC FAILED");
		}			
	}
	
	private void FullSyncCallback(bool p)
	{
		_syncAttempted = true;
		
		
		// Same version check as the partial sync: the killswitch takes priority over the sync
		// result.
		if (SyncManager.IsANewerThanB(Game.DBVersion, SyncManager.maxDatabaseVersionSupported))
		{
			_killswitchIsActive = true;
			return;
		}
		
		if (p)
		{
			_syncSucceeded = true;
			Debug.Log("SYNC SUCCESSFULL");
		}
		else
		{
			_syncSucceeded = false;
			Debug.Log("SYNC FAILED");
		}	
	}
	#endregion
	
	#region Public Properties
	#endregion
}
