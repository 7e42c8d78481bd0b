/*
 * Drives the title screen through a connection check, a server sync and then a scene choice. On
 * start it checks the connection, then syncs only the databases when no "name" PlayerPrefs key
 * exists, or full player data otherwise, and records the outcome in private flags. LoadNextLevel
 * later reads those flags, the last server status and the killswitch to pick character creation,
 * MyPage or another check-and-sync round. The sync callbacks turn on the killswitch when the
 * synced DB version is newer than supported or player data is unreadable. Failure dialogs are
 * gated by SyncManager.instance.isErrorPopupClosed so only one shows at a time.
 */
using UnityEngine;
using System;

// Performs the following functions:
//	- sync (local) cached databases with the central database (on server)
//	- sync player data between local and server

public class TitleController : MonoBehaviour {
	//////////////////////////////////
	// UI COMPONENT CONNECTIONS
	// ~
	public RunForMoneyDialogBox dialogBox;
	public SpriteText versionNumLabel;
	//////////////////////////////////
	
	private bool syncAttempted = false;
	/// <summary>
	/// syncSucceeded keeps the result of the last sync callback; internetAvailable is set true only
	/// by a successful connection check and cleared by any other status.
	/// </summary>
	private bool syncSucceeded = false;
	private bool internetAvailable = false;
	private bool mustUpgrade_EtceteraMgrAdded = false;
	
	/// <summary>
	/// Written on every CheckInternet_Callback; LoadNextLevel tests it for maintenance before any
	/// other branch.
	/// </summary>
	private RFMConnectStatus lastRFMServerStatus;
	
	/// <summary>
	/// Nothing in this class sets it back to false, so once tripped, Start and Restore only show
	/// the update alert for the life of this object.
	/// </summary>
	private bool killswitchIsActive = false;	// set to true if the remote required version of the DB is incompatible with this version's (SyncManager.maxDatabaseVersionSupported)
	public AssetBundleLoader assetBundleLoader;
	
	/// <summary>
	/// Subscribes here and unsubscribes in OnDestroy so the static event never calls a destroyed
	/// controller. The data managers are initialized before Start's first connection check and
	/// before any HasData call in LoadNextLevel.
	/// </summary>
	private void Awake() {
		versionNumLabel.Text = "Version " + SyncManager.appVersion;
		GANBinding.InitializeGAN("UA-XXXXXXXX-X", "逃走中", 30);
		EtceteraAndroidManager.alertButtonClickedEvent += OnAndroidAlertButtonTapped;
		
		NewsDataManager.Initialize();
		LoginBonusDataManager.Initialize();
		ShopDataManager.Initialize();
		StagesDatabase.Initialize();
	}
	
	private void OnDestroy() {
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAndroidAlertButtonTapped;
	}
	
	private void Start() {
		MusicManager.Loop("Menu");
		
		// The result flows into CheckInternet_Callback, which starts the sync.
		StartCoroutine(SyncManager.instance.DoCheckInternetConnection(CheckInternet_Callback));
	}
	
	private void DisplayKillswitchDialog() {
		// The tapped button's title comes back through OnAndroidAlertButtonTapped.
		EtceteraAndroid.showAlert(Language.Get("PleaseUpdateAndroidRFMTitle", "CommonStrings"), Language.Get("PleaseUpdateAndroidRFMMsg", "CommonStrings"), Language.Get("PleaseUpdateGoBtn", "CommonStrings"), Language.Get("PleaseUpdateCancelBtn", "CommonStrings"));
	}
	
	private void OnAndroidAlertButtonTapped(string title) {
		// Buttons are matched by their localized text, so the key here must match the one passed
		// to showAlert; the cancel button does nothing.
		if (title == Language.Get("PleaseUpdateGoBtn", "CommonStrings")) {
			Application.OpenURL( "market://details?id=APP_PACKAGE_ID" );
		}
	}
	
	private void OniOSAlertButtonTapped(string title) {
		if (title == Language.Get("PleaseUpdateGoBtn", "CommonStrings")) {
			Application.OpenURL( "http://itunes.apple.com/app/idAPP_STORE_ID?mt=8" );
		}
	}
	
	//////////////////////////////////
	// MESSAGECALL FUNCTIONS
	// ~
	
	public void DeleteCache() {
		StartCoroutine( dialogBox.DoDialog(
				0f,
				Language.Get("DeleteCacheDlgTitle", "CommonStrings"),
				Language.Get("DeleteCacheDlgMsg", "CommonStrings"),
				new string[] { Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings") },
				(int obj) => {
					// Index 1 is the second button, "Ok"; index 0 is "Cancel". After deleting,
					// DeleteConfirm opens a follow-up dialog.
					if (obj == 1) {
						assetBundleLoader.DeleteAllCache();

						DeleteConfirm();

						// Setting the flag back to true lets later sync-failure dialogs appear.
						SyncManager.instance.isErrorPopupClosed = true;
						AudioManager.OneShot("GUIButtonPress");
					} else {
						SyncManager.instance.isErrorPopupClosed = true;
						AudioManager.OneShot("GUICancel");
					}
				},
				SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
				350f, 525f ) );
	}
	
	public void DeleteConfirm() {
		StartCoroutine( dialogBox.DoDialog(
				0f,
				Language.Get("DeleteCacheDlgTitle", "CommonStrings"),
				Language.Get("DeletedCacheDlgMsg", "CommonStrings"),
				new string[] { Language.Get("Ok", "CommonStrings") },
				(int obj) => {
					if (obj == 1) {
						SyncManager.instance.isErrorPopupClosed = true;
						AudioManager.OneShot("GUIButtonPress");
					}
				},
				SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
				350f, 525f ) );
	}
	
	public void RestoreAccount() {
		// While the killswitch is on, account restore is replaced by the update prompt.
		if (killswitchIsActive) {
			DisplayKillswitchDialog();
		} else {
			LevelLoader.LoadLevel("RestoreAccount");
		}
	}
	
	public void NewsBtnTapped(System.Object sender) {
	}
	
    public void StartBtnTapped(System.Object sender) {
		// Rechecks the connection first; only on success is the asset bundle loader shown and
		// every bundle loaded. Any other status goes to CheckInternet_Callback, which clears the
		// flags and unblocks input.
		StartCoroutine(SyncManager.instance.DoCheckInternetConnection(
				// proceed to next level if download successful;
				// otherwise resulting callback handles showing error message
			(p) => {
				if (p == RFMConnectStatus.success) {
					assetBundleLoader.gameObject.SetActive(true);
					
					assetBundleLoader.LoadAll(
								(p2) => {
									// The loader is hidden whether loading failed or not; a false
									// p2 means no error, so only then does LoadNextLevel run.
									assetBundleLoader.gameObject.SetActive(false);
									
									if (!p2) {
										LoadNextLevel();
									} else {
										// error message should already be displayed
									}
								});
				} else {
					CheckInternet_Callback(p);
				}
			}));
    }
	
	// this method is called by "StartBtnTapped()" if there is an active Internet connection
	public void LoadNextLevel() {
		//////////////////////////////////
		// if maintenance mode, block everything
		if (lastRFMServerStatus == RFMConnectStatus.maintenance) {
			// Input stays blocked while the two downloads start. Each starts only if its data is
			// neither present nor already downloading, so repeated taps don't begin a second
			// download. The new connection check can unblock input through its callback.
			UIManager.instance.blockInput = true;

			if (!ShopDataManager.instance.HasData() && !ShopDataManager.instance.IsDownloading()) {
				ShopDataManager.instance.DownloadData();
			}
			
			if (!LoginBonusDataManager.HasData() && !LoginBonusDataManager.IsDownloading()) {
				LoginBonusDataManager.DownloadData();
			}
			
			StartCoroutine(SyncManager.instance.DoCheckInternetConnection(CheckInternet_Callback));
		//////////////////////////////////
		} else if (killswitchIsActive) {
			DisplayKillswitchDialog();
		//////////////////////////////////
		} else if (!PlayerPrefs.HasKey("name")) {
			// A new player (no "name" key) goes on only after a completed, successful sync with a
			// connection. The connection and DB version are checked again before CharacterCreation
			// loads.
			if (syncAttempted && syncSucceeded && internetAvailable) {
				StartCoroutine(SyncManager.instance.DoCheckInternetConnection((RFMConnectStatus obj) => {
					if (obj == RFMConnectStatus.success) {
						if (SyncManager.IsANewerThanB( Game.DBVersion, SyncManager.maxDatabaseVersionSupported )) {
							killswitchIsActive = true;
							DisplayKillswitchDialog();
						} else {
							UIManager.instance.blockInput = true;
							
							LevelLoader.LoadLevel("CharacterCreation", true);
						}
					} else {
						CheckInternet_Callback(obj);
					}
				}));
			} else {
				// Any missing flag reruns the check so the database sync is tried again.
				UIManager.instance.blockInput = true;
				
				StartCoroutine(SyncManager.instance.DoCheckInternetConnection(CheckInternet_Callback));
			}
		//////////////////////////////////
		} else if (ShopDataManager.instance.HasData() && LoginBonusDataManager.HasData() && syncAttempted && !string.IsNullOrEmpty(PlayerData.instance.db_User_id)) {
			if (SyncManager.IsANewerThanB( Game.DBVersion, SyncManager.maxDatabaseVersionSupported )) {
				killswitchIsActive = true;
				DisplayKillswitchDialog();
			} else {
				StartCoroutine(SyncManager.instance.DoCheckInternetConnection(
					// if download successful, proceed to next level,
					// otherwise resulting callback handles showing error message
					(RFMConnectStatus obj) => {
						if (obj == RFMConnectStatus.success) {
							UIManager.instance.blockInput = true;
							// Each of the five slots follows the same rule. If no equipped item
							// covers the slot and its value is empty or "default", the first
							// inventory item of that type is worn. For example, hair "default"
							// with nothing covering hair leads to
							// EquipFirstItemInInventory(ItemType.Hair).
							CharacterEquipment equipment = PlayerData.instance.equipment;
							if(!equipment.IsAnyEquipmentCover(ItemType.Hair))
							{
								if(string.IsNullOrEmpty(equipment.hair) || equipment.hair == "default")
								{
									equipment.EquipFirstItemInInventory(ItemType.Hair);
								}		
							}
							if(!equipment.IsAnyEquipmentCover(ItemType.Face))
							{
								if(string.IsNullOrEmpty(equipment.face) || equipment.face == "default")
								{
									equipment.EquipFirstItemInInventory(ItemType.Face);
								}		
							}
							
							if(!equipment.IsAnyEquipmentCover(ItemType.Tops))
							{
								if(string.IsNullOrEmpty(equipment.top) || equipment.top == "default")
								{
									equipment.EquipFirstItemInInventory(ItemType.Tops);
								}		
							}
							
							if(!equipment.IsAnyEquipmentCover(ItemType.Bottoms))
							{
								if(string.IsNullOrEmpty(equipment.bottom) || equipment.bottom == "default")
								{
									equipment.EquipFirstItemInInventory(ItemType.Bottoms);
								}		
							}
							
							if(!equipment.IsAnyEquipmentCover(ItemType.Shoes))
							{
								if(string.IsNullOrEmpty(equipment.shoes) || equipment.shoes == "default")
								{
									equipment.EquipFirstItemInInventory(ItemType.Shoes);
								}		
							}
							LevelLoader.LoadLevel("MyPage", true);
						} else {
							CheckInternet_Callback(obj);
						}
					}));
			}
		//////////////////////////////////
		} else {
			// Reached when any returning-player prerequisite is missing. It takes the same steps
			// as the maintenance branch: it starts any missing download, then checks and syncs
			// again.
			UIManager.instance.blockInput = true;
			
			if (!ShopDataManager.instance.HasData() && !ShopDataManager.instance.IsDownloading()) {
				ShopDataManager.instance.DownloadData();
			}
			
			if (!LoginBonusDataManager.HasData() && !LoginBonusDataManager.IsDownloading()) {
				LoginBonusDataManager.DownloadData();
			}
			
			StartCoroutine(SyncManager.instance.DoCheckInternetConnection(CheckInternet_Callback));
		}
		//////////////////////////////////
	}
	
	/// <summary>
	/// Every connection check ends here. On success, input stays blocked until a sync callback
	/// clears it, and the "name" key chooses database-only or full sync.
	/// </summary>
	private void CheckInternet_Callback(RFMConnectStatus status) {
		lastRFMServerStatus = status;
		
		if (status == RFMConnectStatus.success) {
			internetAvailable = true;
			
			UIManager.instance.blockInput = true;

			if (!PlayerPrefs.HasKey("name")) {
				SyncManager.instance.SyncDatabasesOnly(PartialSyncCallback);
			} else {
				SyncManager.instance.SyncDataBetweenServerAndLocal(FullSyncCallback);
			}
		} else {
			// Clearing syncAttempted keeps LoadNextLevel out of the new- and returning-player
			// branches until a new sync finishes.
			UIManager.instance.blockInput = false;
			
			internetAvailable = false;
			syncAttempted = false;
		}
	}
	
	private void PartialSyncCallback(bool p) {
		// The loading window is hidden and input unblocked whatever the result. The version test
		// runs before p is read, so an incompatible database trips the killswitch even after a
		// successful sync.
		LoadingWindow.instance.Enable(false);
		
		syncAttempted = true;
		
		UIManager.instance.blockInput = false;
		
		// if synced database is not compatiple with current database, kill switch
		if ( SyncManager.IsANewerThanB( Game.DBVersion, SyncManager.maxDatabaseVersionSupported ) ) {
			killswitchIsActive = true;
			DisplayKillswitchDialog();
			return;
		}
		
		if (p) {
			syncSucceeded = true;
			Debug.Log("SYNC SUCCESSFULL");
		} else {
			syncSucceeded = false;
			
			// SHOW ERROR MESSAGE: Sync Failed; Exit or Retry?
			// if answer is Retry, call StartBtnTapped() method again

			if (!SyncManager.instance.isErrorPopupClosed) {
				return;
			}

			// Marks a dialog as open; both button handlers set it back to true.
			SyncManager.instance.isErrorPopupClosed = false;
			StartCoroutine( dialogBox.DoDialog(
					0f,
					Language.Get("SyncFailedRetryDlgTitle", "CommonStrings"),
					Language.Get("SyncFailedRetryDlgMsg", "CommonStrings"),
					new string[] { Language.Get("Cancel", "CommonStrings"), Language.Get("Retry", "CommonStrings") },
					(int obj) => {
						if (obj == 1) {
							// Retry reruns the whole start flow: connection check, bundle load and
							// next level.
							StartBtnTapped(null);
							SyncManager.instance.isErrorPopupClosed = true;
							AudioManager.OneShot("GUIButtonPress");
						} else {
							SyncManager.instance.isErrorPopupClosed = true;
							AudioManager.OneShot("GUICancel");
						}
					},
					SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
					350f, 525f ));
		}
	}
	
	private void FullSyncCallback(bool p) {
		LoadingWindow.instance.Enable(false);
		
		syncAttempted = true;
		
		UIManager.instance.blockInput = false;
		
		// Unreadable player data trips the killswitch before the version check runs.
		if (!PlayerData.instance.isPlayerDataReadable) {
			killswitchIsActive = true;
			
			DisplayKillswitchDialog();
			
			return;
		}
		
		// if synced database is not compatiple with current database, kill switch
		if ( SyncManager.IsANewerThanB( Game.DBVersion, SyncManager.maxDatabaseVersionSupported ) ) {
			killswitchIsActive = true;
			DisplayKillswitchDialog();
			return;
		}
		
		if (p) {
			syncSucceeded = true;
			Debug.Log("SYNC SUCCESSFULL");
		} else {
			syncSucceeded = false;
			Debug.Log("SYNC FAILED");
			
			// SHOW ERROR MESSAGE: Sync Failed; Exit or Retry?
			// if answer is Retry, call StartBtnTapped() method again

			if (!SyncManager.instance.isErrorPopupClosed) {
				return;
			}

			SyncManager.instance.isErrorPopupClosed = false;
			// When the server rejected the stored credentials, the dialog offers to wipe the local
			// account; the format inserts db_User_id into the message.
			if (PlayerData.instance.db_credentials_invalid) {
				StartCoroutine( dialogBox.DoDialog(
						0f,
						Language.Get("CredentialsRejectedDlgTitle", "CommonStrings"),
						string.Format(Language.Get("CredentialsRejectedDlgMsg", "CommonStrings"), PlayerData.instance.db_User_id),
						new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
						(int obj) => {
							// "Yes" resets the account locally and then restarts. Once "name" is
							// deleted, the next CheckInternet_Callback does a database-only sync
							// and LoadNextLevel takes the character creation branch.
							if (obj == 1) {
								syncAttempted = true;
								internetAvailable = true;
								syncSucceeded = true;

							// immediately delete last saved game so user is not prompted to resume their last saved game
							if (PlayerPrefs.HasKey("LastSavedGameFile")) {
								ES2.Delete( PlayerPrefs.GetString("LastSavedGameFile", string.Empty) );
							}
							if (PlayerPrefs.HasKey("lastSugorokuSavedGameFile")) {
								ES2.Delete( PlayerPrefs.GetString("lastSugorokuSavedGameFile", string.Empty) );
							}
							
							foreach (SpecialAchievement sa in SpecialAchievement.GetAllAchievementClassInstances()) {
								sa.ResetCounter();
								sa.ResetUnlockedAchievements();
							}
							PlayerPrefs.DeleteAll();
							PlayerPrefs.Save();
							
							PlayerData.ClearPlayerData();

							if (ES2.Exists("PlayerData", PlayerData.instance.GetES2Settings())) {
								ES2.Delete("PlayerData");
							}

							StartBtnTapped(null);
						
							SyncManager.instance.isErrorPopupClosed = true;
							AudioManager.OneShot("GUIButtonPress");
						} else {
							SyncManager.instance.isErrorPopupClosed = true;
							AudioManager.OneShot("GUICancel");
						}
					},
					SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
					350f, 525f ) );

			} else {
				// Any other failure shows the same Cancel/Retry dialog as the partial sync.
				StartCoroutine( dialogBox.DoDialog(
						0f,
						Language.Get("SyncFailedRetryDlgTitle", "CommonStrings"),
						Language.Get("SyncFailedRetryDlgMsg", "CommonStrings"),
						new string[] { Language.Get("Cancel", "CommonStrings"), Language.Get("Retry", "CommonStrings") },
						(int obj) => {
							if (obj == 1) {
								StartBtnTapped(null);
								SyncManager.instance.isErrorPopupClosed = true;
								AudioManager.OneShot("GUIButtonPress");
							} else {
								SyncManager.instance.isErrorPopupClosed = true;
								AudioManager.OneShot("GUICancel");
							}
						},
						SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
						350f, 525f ) );
			}
		}
	}
}
