using UnityEngine;

/// <summary>
/// Full-screen blocker of the menu tutorial: while its object is active it lies over the screen
/// and takes the taps, so only what the tutorial offers can be used. MenuActionTutorialInputBlocker
/// turns it on and off through instance.
/// </summary>
public class TutorialInputBlocker : MonoBehaviour
{
	private static TutorialInputBlocker _instance;

	public static TutorialInputBlocker instance
	{
		get { return _instance; }
	}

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
}
