using UnityEngine;

/// <summary>
/// Manager of the additively loaded "Friend" scene. The scene is loaded once and later shown again
/// by toggling its root, like the other additive menu scenes.
/// </summary>
public class FriendManager : MonoBehaviour, IAdditiveSceneManager
{
	public GameObject sceneRoot;

	private static IAdditiveSceneManager _instance;
	private static AdditiveSceneManagerDelegate _hidCallback;
	private static AdditiveSceneManagerDelegate _displayedCallback;

	/// <summary>
	/// Callbacks are stored before showing or loading; on a fresh load Start calls Display, which
	/// fires them.
	/// </summary>
	public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject, AdditiveSceneManagerDelegate onHidCallbackObject)
	{
		_hidCallback = onHidCallbackObject;
		_displayedCallback = onDisplayedCallbackObject;

		if (_instance != null)
		{
			_instance.Display();
		}
		else
		{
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
		if (sceneRoot != null)
		{
			sceneRoot.SetActive(true);
		}

		if (_displayedCallback != null)
		{
			_displayedCallback();
		}
	}

	public void Hide()
	{
		if (sceneRoot != null)
		{
			sceneRoot.SetActive(false);
		}

		if (_hidCallback != null)
		{
			_hidCallback();
		}
	}

	public void BackButtonTapped(object sender)
	{
		AudioManager.OneShot("GUICancel");
		Hide();
	}
}
