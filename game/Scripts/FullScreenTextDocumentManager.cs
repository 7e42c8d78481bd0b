/*
 * Shows a full-screen localized text document loaded as an additive scene. DisplayByLevelName
 * stores the callbacks and either redisplays the live instance or loads the level. The loaded
 * scene's Awake registers the instance and its Start calls Display. SetDocument must run first,
 * since CustomDisplay reads the static key and sheet.
 */
using UnityEngine;

public class FullScreenTextDocumentManager : MonoBehaviour, IAdditiveSceneManager {
	public GameObject sceneRoot;
	
	private static IAdditiveSceneManager _instance;
 	private static AdditiveSceneManagerDelegate _hidCallback;
 	private static AdditiveSceneManagerDelegate _displayedCallback;


	public UIListItemContainer labelContainer;
	public UIScrollList scrollList;
	
	
	private static string docKey;
	private static string docSheet;
	
	
	
	
	public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject, AdditiveSceneManagerDelegate onHidCallbackObject)
	{
		_hidCallback       = onHidCallbackObject;
		_displayedCallback = onDisplayedCallbackObject;
		
		if (_instance != null) {
			_instance.Display();
		} else {
			Application.LoadLevelAdditive(levelName);
		}
	}
	
	
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		Display();
	}
	
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void Display()
	{
		sceneRoot.SetActive(true);
		
		if (_displayedCallback != null) {
			_displayedCallback();
		}
		CustomDisplay();
	}
	
	public void Hide()
	{
		sceneRoot.SetActive(false);
		
		if (_hidCallback != null) {
			_hidCallback();
		}
	}
	
	
	
	
	public static void SetDocument(string key, string sheet)
	{
		docKey = key;
		docSheet = sheet;
	}
	
	private void CustomDisplay()
	{
		labelContainer.Text = Language.Get(docKey, docSheet);
		labelContainer.spriteText.UpdateMesh();
		// ReClipItems is delayed 0.1 seconds so the scroll list clips against the label after its
		// mesh update.
		scrollList.Invoke("ReClipItems", 0.1f);
	}
	
	public void BackButtonTapped(object sender)
	{
		AudioManager.OneShot("GUICancel");
		Hide();
	}

}
