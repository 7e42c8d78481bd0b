/*
 * Prepares a stage scene. Awake fades in, picks the camera rig from the UseAnnexedGameUI
 * preference, applies the shadows preference and resets shared entity caches. It then deactivates
 * every stage object, gives the one named by Game.instance.activeStageName its cameras and minimap
 * bounds, and restores an ES2 save kept in PlayerPrefs if one exists. A coroutine then loads the
 * GameUI scene additively, waits for GameUI.instance, and only then activates the selected stage.
 * Start carries out a scene reload that Awake may have requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageManager : MonoBehaviour 
{
	public GameObject commonStageGameObjectRoot;
	public Stage[] stageGameObjects;
	public Transform miniMapUpperLeft;
	public Transform miniMapLowerRight;	
	public float miniMapZoomX = 0.2f;
	public float miniMapZoomY = 0.2f;
	
	/// <summary>
	/// Set only by Awake's tutorial migration; Start reloads this scene when the value is not
	/// empty.
	/// </summary>
	[HideInInspector] public string _sceneNameForReloadLevel = string.Empty;
	
	public PlayerGameCameras playerCameras;
		
	public string musicAudioKey = "InGame";

	public bool testGuiForSaveAndLoad = false;
	public bool testGuiForSkipTutorial = true;
	
	private bool _hasSaveData = false;
	private ES2Settings _saveDataSettings = null;
	private string _saveGameFileName;
	
	private static StageManager _instance;
	
	/// <summary>
	/// True once Awake has found and loaded a save for this stage.
	/// </summary>
	public bool loadingSaveData {
		get { return _hasSaveData; }
	}

	/// <summary>
	/// Cached on first use from FindObjectOfType, which finds only active objects; returns null
	/// when the scene has none, so callers must check for null.
	/// </summary>
	public static StageManager instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(StageManager)) as StageManager;
			}
			
			if (_instance == null) {
				return null;
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Needs a StageManager in the scene, because instance is used here without a null check.
	/// </summary>
	public static Stage GetCurrentStageObject ()
	{
		return instance.currentStageObject;
	}

/// <summary>
/// Searches the stages one by one for a GameObject whose name matches
/// Game.instance.activeStageName, reading the array through instance rather than this object;
/// returns null when none matches.
/// </summary>
public Stage currentStageObject {
    get {
	    foreach (Stage s in instance.stageGameObjects) {
	        if (s.gameObject.name == Game.instance.activeStageName) {
                return s;
            }
	    }
	    return null;
    }
}

	void Awake()
	{

		CameraFade.StopFadeAnimation();
		CameraFade.StartAlphaFade(Color.black, true, 1.0f);
		
		RandomTickerItemListManager.Initialize();

		Game.instance.needSync = true;
		
		// Values other than 0 and 1 take neither branch, so any rig already in the scene is left
		// as it is.
		int useAnnexedGameUI = PlayerPrefs.GetInt("UseAnnexedGameUI", 0);
		
		if (useAnnexedGameUI == 0)
		{
			// Instantiate the 2 camera projection style
			GameObject cameras = GameObject.FindGameObjectWithTag("PlayersCameraGroup");
			// A rig already in the scene is reused instead of adding a second one.
			if (cameras == null) {
				cameras = Instantiate(Resources.Load<GameObject>("Cameras/Cameras2")) as GameObject;
			}
		}
		else if (useAnnexedGameUI == 1)
		{
			// Hide the 2 camera projection style cameras
			GameObject cameras2 = GameObject.FindGameObjectWithTag("PlayersCameraGroup"); 
			if (cameras2 != null) {
				// Deactivating the old rig matters for the lookup below: FindGameObjectWithTag
				// returns only active objects, so it cannot return this rig.
				cameras2.SetActive(false);
			}
			
			// Instantiate the 3rd person annexed camera projection style
			GameObject camerasAnnexed = Instantiate(Resources.Load<GameObject>("Cameras/Cameras3rdPersonAnnexed")) as GameObject;
		}
				
		// Picks up whichever tagged rig is active after the branch above; this line throws if no
		// active object has the tag.
		playerCameras = GameObject.FindGameObjectWithTag("PlayersCameraGroup").GetComponent<PlayerGameCameras>();
		
		// get start pre spawn camera 
		GameObject stageStartPreSpawnCamera = GameObject.FindGameObjectWithTag("StagePreSpawnCamera");
		GameObject stageStartHunterCutsceneCamera = GameObject.FindGameObjectWithTag("StageStartHunterCamera");
		
		// check if shadows are enabled
		int shadowsEnabled = PlayerPrefs.GetInt("ShadowsEnabled", 1);
				
		if (shadowsEnabled == 0)
		{
			// Quality level 0 is the first entry in the project's quality settings list.
			QualitySettings.SetQualityLevel(0);
				
			MeshRenderer[] allMeshRenderers = FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];			
			foreach (MeshRenderer mr in allMeshRenderers) {
				mr.lightmapIndex = 255;
			}
			
		}
		
		// These static caches outlive a scene, so they are reset here before any stage is
		// activated.
		EntityEventListener.ResetListenerCache();
		Entity.ResetEntityReferenceCache();
		Agent.ResetAgentReferenceCache();
		AgentHunter.ResetSharedSearchPointData();
		
		// activate only the desired game object		
		foreach (Stage stageGameObject in stageGameObjects) {
			// Every stage starts inactive; AddGameUIToScene later activates only the selected
			// stage, after GameUI exists.
			stageGameObject.gameObject.SetActive(false);
			
			// Assign common start pre spawn camera
			if (stageGameObject.stageStartPreSpawnCamera == null)
				stageGameObject.stageStartPreSpawnCamera = stageStartPreSpawnCamera;

			// Assign common hunter cutscene camera
			if (stageGameObject.stageStartHunterCutsceneCamera == null)
				stageGameObject.stageStartHunterCutsceneCamera = stageStartHunterCutsceneCamera;
		}
		
		Stage selectedStage = currentStageObject;

        selectedStage.playerCameraGroup = playerCameras;
        selectedStage.SetMiniMapProperties(miniMapUpperLeft, miniMapLowerRight);
		
		_instance = this;

		_saveDataSettings = new ES2Settings();
		_saveDataSettings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
			
		// The save key is the level name followed by the stage name, the same joining StageData
		// uses; for example, Shibuya1Tutorial and Stage_01 give Shibuya1TutorialStage_01.
		_saveGameFileName = Game.instance.activeUnityLevelName + Game.instance.activeStageName;
		if ( ES2.Exists (_saveGameFileName, _saveDataSettings) )
		{
			// tutorial case: while the game was in progress with the old locked control system, the player left
			// handle them migrating to new UI scheme automatically
			if (!PlayerPrefs.HasKey("UseAnnexedGameUI") && _saveGameFileName == "Shibuya1TutorialStage_01")
			{
				ES2.Delete(_saveGameFileName, _saveDataSettings);
				PlayerPrefs.SetInt("UseAnnexedGameUI", 1);
				
				_sceneNameForReloadLevel = "Shibuya1Tutorial";
			}
			else
			{
				Debug.LogWarning("Save data found. Attempting to load.");
		        _hasSaveData = true;
		        
		        currentStageObject.LoadGameData(_saveGameFileName, _saveDataSettings);
		        
				// A save restored when the stage was started from the menu is deleted at once,
				// unless the tutorial is in progress; loads not started from the menu keep the
				// file.
				if (Game.instance.activeUnityLevelLoadedFromMenu
					&& !PlayerData.instance.tutorialInProgress
					) {
					ES2.Delete(_saveGameFileName, _saveDataSettings);
				}
				
			}
		}
		
        // Runs after Awake's setup; loading the UI scene and activating the stage continue over
        // the next frames.
        StartCoroutine(AddGameUIToScene());
	}
	
	void Start ()
	{
		// check for any scene reload requests in Awake functions
		if (!string.IsNullOrEmpty(_sceneNameForReloadLevel))
		{
			// Done in Start so the reload is issued only after Awake has finished.
			Application.LoadLevel(_sceneNameForReloadLevel);
		}
	}
		
    IEnumerator AddGameUIToScene()
    {
        // LoadLevelAdditive finishes on a later frame, so GameUI.instance is polled below instead
        // of read now.
        Application.LoadLevelAdditive("GameUI");
        Application.targetFrameRate = 30;

        // Polls once per fixed-update step until the GameUI scene has set its instance, and keeps
        // waiting if that never happens.
        while (GameUI.instance == null)
            yield return new WaitForFixedUpdate();
        
        // activate the game object associated with the selected stage
        Stage oStage = currentStageObject;            
        // With no matching stage, activation is skipped, but the bundle unload, fade and logo
        // removal below still run.
        if (oStage != null) {
            oStage.gameObject.SetActive(true);
            playerCameras.gameObject.SetActive(true);
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            // The stage gets the GameUI instance only after the stage and the cameras have been
            // active for two fixed-update steps.
            oStage.ActivateLevel(GameUI.instance);
        }

        // Bundles are unloaded once the stage is active; UnityLevelData uses Unload(false), so
        // objects already loaded from them remain.
        StagesDatabase.Instance.UnloadAllAssetBundles();
        
        CameraFade.PlayFadeAnimation(1.0f);
        
        ShowLogoMark.Remove();
    }
}
