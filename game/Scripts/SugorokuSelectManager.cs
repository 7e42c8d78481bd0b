/*
 * Drives the stage-select screen by keeping the selected index into the stage table and moving it
 * by steps from buttons, held buttons or drag. After each move it redraws the current, previous
 * and next cards and toggles the arrow buttons. Selection stops at the number of stages the player
 * has cleared unless the debug toggle is on; that toggle also allows negative indices, which
 * address the debug stage list. The selected row's map data is written to SugorokuGameData on
 * every redraw. SugorokuStart then either resumes a saved game or charges the bet and loads the
 * game scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SugorokuSelectManager : MonoBehaviour
{

	public SugorokuStageInfo cuurent;
	public SugorokuStageInfo prev;
	public SugorokuStageInfo next;
	public GameObject prevButton;
	public GameObject nextButton;

	public BetUICtrl bet;

	public GameObject loadDataPanel;
	public GameObject coinErrorPanel;
	public GameObject debugPanel;
	public GameObject helpDialog;
	public GameObject guiLock;

	public Toggle debugSkipStage;

	SugorokuStageTable _maps;

	int _currentStage;

	bool _isHelpView;

	void OnEnable ()
	{
		SugorokuGameData.instance.time = 15;
		SugorokuGameData.instance.casinoName = "Sugoroku";
		SugorokuGameData.instance.stageName = "Random";

		_maps = new SugorokuStageTable ();
		_maps.Load ();
	
		// Returns to the stage last played, whose no is one above its list index. Otherwise the
		// index equals the cleared count: with 3 cleared, index 3 is shown as stage 4.
		if (SugorokuGameData.instance.mapData == null) {
			_currentStage = PlayerData.instance.sugorokuCleared;
		} else {
			_currentStage = SugorokuGameData.instance.mapData.no - 1;
		}

		if (_currentStage < 0) {
			_currentStage = 0;
		}
		// Clamps to the last index, so a player who has cleared every stage lands on the final
		// one.
		if (_maps.All.Count - 1 <= _currentStage) {
			_currentStage = _maps.All.Count - 1;
		}

		guiLock.SetActive (false);

		SetSelectStage ();
		// _isHelpView is never reset, so the help shows at most once per component instance.
		if (PlayerData.instance.isFirstSugorokuGame && !_isHelpView) {
			helpDialog.SetActive (true);
			_isHelpView = true;
		}
	}


	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Save data lives in PlayerPrefs under casinoName + stageName, which OnEnable sets.
	/// </summary>
	bool FindSaveData ()
	{
		ES2Settings es2Setting = new ES2Settings ();
		es2Setting.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;

		var saveDataName = SugorokuGameData.instance.casinoName + SugorokuGameData.instance.stageName;
		if (ES2.Exists (saveDataName, es2Setting)) {
			return true;
		}
		return false;
	}

	public void DeleteSaveGame ()
	{ 
		if (FindSaveData ()) {
			ES2Settings es2Setting = new ES2Settings ();
			es2Setting.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
			
			var saveDataName = SugorokuGameData.instance.casinoName + SugorokuGameData.instance.stageName;
			ES2.Delete (saveDataName, es2Setting);
		}
	}

	public void NextStage ()
	{
		NextStage (1);
	}
	public void PrevStage ()
	{
		PrevStage (1);
	}

	/// <summary>
	/// Returns true only when the move hits the end of the stage list, which stops the drag fling;
	/// clamping to the cleared count does not return true.
	/// </summary>
	public bool NextStage (int pos)
	{
		bool end = false;
		_currentStage += pos;
		//すすめるステージ数がクリア数を超えていた場合の処理(今回クリアしたステージまで選択が可能)
		if (PlayerData.instance.sugorokuCleared < _currentStage && !debugSkipStage.isOn) {
			_currentStage = PlayerData.instance.sugorokuCleared;
		}
		//ステージ選択数がステージの数を超えた場合の処理
		if (_maps.All.Count <= _currentStage) {

			_currentStage = _maps.All.Count - 1;
			end = true;
		}
		SetSelectStage ();

		CheckButton ();

		return end;
	}

	/// <summary>
	/// Returns true when the index lands on 0. With the debug toggle on, indices below 0 select
	/// debug stages, limited to -DebugData.Count; for example, 3 debug stages clamp an index of -5
	/// to -3.
	/// </summary>
	public bool PrevStage (int pos)
	{
		bool end = false;
		//ステージ戻しの処理
		_currentStage -= pos;

		//戻るステージが0を下回っていた場合の処理
		if (0 > _currentStage) {

			if (!debugSkipStage.isOn) {

				_currentStage = 0;

			} else if (_maps.DebugData.Count == 0) {

				_currentStage = 0;

			} else if (_maps.DebugData.Count <= Mathf.Abs (_currentStage)) {

				_currentStage = -_maps.DebugData.Count;
			}
		}

		if (_currentStage == 0) {
			end = true;
		}

		SetSelectStage ();

		CheckButton ();

		return end;
	}

	/// <summary>
	/// Hides next at the last index and prev at index 0; a negative debug index keeps prev visible.
	/// </summary>
	public void CheckButton ()
	{
		//最大ステージだった場合nextボタンを消す
		if (_maps != null && _currentStage >= _maps.All.Count - 1) {
			nextButton.SetActive (false);
		} else {
			nextButton.SetActive (true);
		}

		//最低ステージだった場合prewボタンを消す
		if (_currentStage == 0) {
			prevButton.SetActive (false);
		} else {
			prevButton.SetActive (true);
		}

	}

	/// <summary>
	/// In debug mode a negative index -k reads DebugData[k - 1] and shows k, while an index i reads
	/// All[i] and shows i + 1. For example, -2 shows DebugData[1] as stage 2.
	/// </summary>
	void SetSelectStage ()
	{
	//セーブデータがあった場合の表示
		if (FindSaveData ()) {
			// Existing save data locks the GUI behind the load panel, so the resume path in
			// SugorokuStart remains the way forward.
			guiLock.SetActive (true);
			loadDataPanel.SetActive (true);
		}
		if (debugSkipStage.isOn) {
			int stage = Mathf.Abs (_currentStage);
			//今回のステージ
			List<SugorokuStageTableData> list = _maps.All;
			int stageShow = stage;
			if (_currentStage < 0) {
				stage -= 1;
				list = _maps.DebugData;
			} else {
				stageShow += 1;
			}
			int hunterNum = list [stage].mapData.hunter;
			cuurent.SetStage (stageShow);
			cuurent.SetHunter (list [stage].mapData.hunter);
			var fclear = 0;
			var sbonus = 0;
			// Bonuses show only for stages not yet cleared and, in debug mode, for every debug
			// stage.
			if (_currentStage >= PlayerData.instance.sugorokuCleared || _currentStage < 0) {
				fclear = list [stage].mapData.firstClearBonus;
				if (list [stage].mapData.roundNumberBonus > 0) {
					sbonus = list [stage].mapData.roundNumberBonus;
				}
			} 
			cuurent.SetBonus (fclear);
			cuurent.SetSBonus (sbonus);
			SugorokuGameData.instance.mapData = list [stage].mapData; 
		} else {
			int stage = _currentStage + 1;
			//今回のステージ
			cuurent.SetStage (stage);
			cuurent.SetHunter (_maps.All [_currentStage].mapData.hunter);
			var fclear = 0;
			var sbonus = 0;
			if (_currentStage >= PlayerData.instance.sugorokuCleared) {
				fclear = _maps.All [_currentStage].mapData.firstClearBonus;
				if (_maps.All [_currentStage].mapData.roundNumberBonus > 0) {
					sbonus = _maps.All [_currentStage].mapData.roundNumberBonus;
				}
			} 
			cuurent.SetBonus (fclear);
			cuurent.SetSBonus (sbonus);
			SugorokuGameData.instance.mapData = _maps.All [_currentStage].mapData;
		}

		SetPrevStage ();
		SetNextStage ();
	}

	void SetPrevStage ()
	{
		// The card shows _currentStage, which is the 1-based number of the stage at this index;
		// its bonuses are always hidden.
		int stage = _currentStage - 1;
		if (stage < 0) {
			prev.SetIcon (2);
			prev.gameObject.SetActive (false);
		} else {
			prev.gameObject.SetActive (true);
			prev.SetIcon (0);
			prev.SetStage (_currentStage);
			prev.SetHunter (_maps.All [stage].mapData.hunter);
			var fclear = 0;
			var sbonus = 0; 
			prev.SetBonus (fclear);
			prev.SetSBonus (sbonus);
		}
	}

	void SetNextStage ()
	{
		int stage = _currentStage + 1;
		// Icon 3 marks the end of the list and icon 2 a stage beyond the cleared count; SetIcon
		// hides the number and hunters for both.
		if (stage >= _maps.All.Count) {

			next.SetIcon (3);

		} else if (stage > PlayerData.instance.sugorokuCleared) {

			next.SetIcon (2);

		} else {

			next.SetIcon (0);
			next.SetStage (stage + 1);
			next.SetHunter (_maps.All [stage].mapData.hunter);
			var fclear = 0;
			var sbonus = 0; 
			next.SetBonus (fclear);
			next.SetSBonus (sbonus);
        }
    }

	public void SetFirstPlayFlag()
	{
    }

	public void SugorokuStart ()
	{

		//再開なら
		if (FindSaveData ()) {
			LevelLoader.LoadLevel ("Sugoroku");
			return;
		}
		//GUIロック中は無視
		if (guiLock.GetActive ()) {
			return;
		}

		//ベットしていれば
		if (bet.isBet ()) {
			//コインが足りなくなっていたらエラーを表示
			if (PlayerData.instance.coin < SugorokuGameData.instance.coin) {
				guiLock.SetActive (true);
				coinErrorPanel.SetActive (true);
				return;
			}
			//コインの消費
			PlayerData.instance.DecreaseCoin (-SugorokuGameData.instance.coin);
			LevelLoader.LoadLevel ("Sugoroku");
		}
	}

	public void ReturnPage ()
	{
		// Ignored while a panel holds guiLock.
		if (!guiLock.GetActive()) {
			CasinoEntranceManager.instance.ShowCasinoSelectPanel ();
		}
	}

	public void ReturnMyPage ()
	{
		MyPageManager.instance.BackMainPanelButtonTap ();
		this.gameObject.SetActive (false);
	}
}
