using UnityEngine;

/// <summary>
/// Slides MyPage's play-side panels in and out: the landing panel (choice between the chase game
/// and the casino), the casino entrance, the casino select panel and the casino download panel.
/// A panel that is not "in scene" is hidden.
/// </summary>
public class CasinoEntranceManager : MonoBehaviour
{
	private static CasinoEntranceManager _instance;

	public static CasinoEntranceManager instance
	{
		get { return _instance; }
	}

	public GameObject landingPanel;
	public GameObject casinoEntrancePanel;
	public GameObject casinoSelectPanel;
	public GameObject casinoDownloadPanel;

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
	/// Leaves MyPage's scroll list for the landing panel; the casino panels go away.
	/// </summary>
	public void ShowLandingPanel()
	{
		if (MyPageManager.instance != null)
		{
			MyPageManager.instance.MoveScrollListPanelInScene(false);
		}
		MoveCasinoSelectPanelInScene(false);
		MoveCasinoDownloadPanelInScene(false);
		MoveCasinoEntrancePanelInScene(false);
		MoveLandingPanelInScene(true);
	}

	/// <summary>
	/// Shows the casino select panel (Sugoroku stage choice) in place of the other panels.
	/// </summary>
	public void ShowCasinoSelectPanel()
	{
		MoveLandingPanelInScene(false);
		MoveCasinoDownloadPanelInScene(false);
		MoveCasinoEntrancePanelInScene(false);
		MoveCasinoSelectPanelInScene(true);
	}

	public void MoveLandingPanelInScene(bool showPanel)
	{
		MovePanelInScene(landingPanel, showPanel);
	}

	public void MoveCasinoSelectPanelInScene(bool showPanel)
	{
		MovePanelInScene(casinoSelectPanel, showPanel);
	}

	public void MoveCasinoDownloadPanelInScene(bool showPanel)
	{
		MovePanelInScene(casinoDownloadPanel, showPanel);
	}

	public void MoveCasinoEntrancePanelInScene(bool showPanel)
	{
		MovePanelInScene(casinoEntrancePanel, showPanel);
	}

	private void MovePanelInScene(GameObject panel, bool showPanel)
	{
		if (panel != null)
		{
			panel.SetActive(showPanel);
		}
	}
}
