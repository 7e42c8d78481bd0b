/*
 * Shows status text in one lazily created window, placed 2 units along z from the UI camera or,
 * failing that, from the MainCamera-tagged object. Timed messages and SyncFailed hide it later
 * through a delayed Disable call.
 */
using UnityEngine;

public class LoadingWindow : MonoBehaviour {
	public SpriteText TextObject;
	private static LoadingWindow _instance;
	public string Text
	{
		set { TextObject.Text = value; }
	}
  
	/// <summary>
	/// The first read loads and instantiates the prefab, and later reads reuse it.
	/// </summary>
	public static LoadingWindow instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			var loadingWindow = Instantiate(Resources.Load("GUI/LoadingWindow")) as GameObject;
			_instance = loadingWindow.GetComponent<LoadingWindow>();
			return _instance;
		}
	}
  
	public void SyncFailed() {
    Invoke("Disable", 2f);
	}
  public void ShowText(string message, float time) {
    if (!gameObject.activeSelf) gameObject.SetActive(true);
    this.Text = message;
    RepositionWindow();
    // With time 3 the window hides 3 seconds later, and any Disable still pending fires at its own
    // time.
    Invoke("Disable", time);
  }

  public void ShowText(string message) {
    if (!gameObject.activeSelf) gameObject.SetActive(true);
		this.Text = message;
    RepositionWindow();
  }

  void Disable() {
    Enable(false);
  }

  public void Enable(bool isEnable) {
    gameObject.SetActive(isEnable);
  }

  /// <summary>
  /// If neither camera is found, the position stays unchanged.
  /// </summary>
  void RepositionWindow() {
    if (GameUI.instance != null)
    {
      gameObject.transform.position = GameUI.instance.uiCamera.gameObject.transform.position + new Vector3(0, 0, 2);
    }
    else
    {
      var cam = GameObject.FindGameObjectWithTag("MainCamera");
      if (cam != null)
      {
        gameObject.transform.position = cam.transform.position + new Vector3(0, 0, 2);
      }
    }
  }

  void OnEnabled() {
    RepositionWindow();
  }

	void Start () {
	  
	}

	void Update () {
	
	}
}
