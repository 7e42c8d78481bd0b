using UnityEngine;

/// <summary>
/// Controller of the Sugoroku board scene: the menu lock and the internal-error exit that the
/// shared code reaches.
/// </summary>
public class SugorokuManager : MonoBehaviour
{
	private static SugorokuManager _instance;

	public static SugorokuManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// While true the board's menu buttons are ignored (e.g. while a help page is showing).
	/// </summary>
	public bool menuLock;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// The game cannot go on (e.g. its save could not be read): the menu is locked and the player
	/// goes back to MyPage.
	/// </summary>
	public void GameInternalError()
	{
		Debug.LogError("SugorokuManager: internal game error, returning to MyPage");
		menuLock = true;
		LevelLoader.LoadLevel("MyPage");
	}
}
