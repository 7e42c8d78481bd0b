/*
 * Runs the end-of-stage results dialog as a coroutine. After a 3-second delay it brings in one of
 * two intro panels, chosen by how the stage ended, then types out five rows of localized stat
 * captions with values from Stage and waits for a tap. The result field is -1 while animating and
 * waiting. OnButtonTap sets it to 0, which cuts typing short, makes all remaining text appear at
 * once and ends the wait. SetupDialog must be called before the window runs, because Do reads the
 * intro choice and the callback it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUIWindow_StageClearDialog : GameUIWindow {

	public UIPanel panel1_ClearByTimer;
	public UIPanel panel1_ClearByGiveUp;
	public UIPanel panel2;
	public BTButton button;
	public SpriteText[] labelsStatic;
	public SpriteText[] labelsOutputA;
	public SpriteText[] labelsOutputB;

	string[] stringsStatic;
	string[] stringsOutputA;
	string[] stringsOutputB;


	Action<int> _f;
	bool _didClearByTimer;

	public bool testGUI;

	/// <summary>
	/// -1 while the dialog is running. Set to 0 by a tap or by the misconfiguration path.
	/// ShouldStillAnimate reads it.
	/// </summary>
	int result = -1;

	/// <summary>
	/// Flipped on each typed character, so the two typing sounds alternate, and the alternation
	/// carries over between calls.
	/// </summary>
	bool typingSound1 = false;



	//------------------------------------------------------------------------



	protected override IEnumerator Do() {
		Begin();
		GameUI.instance.blockInputs = true;

		// Rows 0 to 4 are written below, so with fewer than five labels the callback gets 0 at
		// once and the window closes.
		if (labelsStatic.Length < 5 || labelsOutputB.Length < 5) {
			Debug.LogError("GameUI_StageClearDialog object is not configured properly.");
			result = 0;
			if(_f!=null) {
				_f(result);
			}
			Finish ();
			yield break;
		}

		result = -1; 
		// UIManager input stays blocked through the 3-second and 1-second intro waits and is
		// re-enabled before the stats panel appears.
		UIManager.instance.blockInput = true;

		//UIPanel phase: Reading
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(3.0f));
		if (_didClearByTimer) {
			panel1_ClearByTimer.BringIn ();
		} else {
			panel1_ClearByGiveUp.BringIn ();
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
		UIManager.instance.blockInput = false;
		
		//UIPanel phase: Calculating
		EntityEventListener.DistributeEvent (RFMNotifications.OnUIShown, HUDElements.StageClearWindow.ToString());
		
		panel2.BringIn();
		
		// The button calls OnButtonTap by method name, so renaming that method breaks the tap.
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnButtonTap";

		//Initialize array
		stringsStatic = new string[labelsStatic.Length];
		stringsOutputB = new string[labelsOutputB.Length];
		stringsOutputA = new string[labelsOutputA.Length];
		// Clears every label and loads one caption per row, keyed by index, for example
		// StageClearStatsStatic0.
		for (int i = 0; i < labelsStatic.Length; i++) {
			labelsStatic[i].Text = string.Empty;
			labelsOutputA[i].Text = string.Empty;
			labelsOutputB[i].Text = string.Empty;
			stringsStatic[i] = Language.Get("StageClearStatsStatic" + i, "InGameGUI");
		}

		//Set output strings
		stringsOutputA[0] = string.Format(Language.Get("StageClearStatsValue0", "InGameGUI"),Stage.instance.GetCurrentTotalMoneyReward());
		stringsOutputA[1] = string.Format(Language.Get("StageClearStatsValue1", "InGameGUI"),Stage.instance.GetMissionsSucceededCount());
		stringsOutputA[2] = string.Format(Language.Get("StageClearStatsValue2", "InGameGUI"),Stage.instance.GetStageResultLevelLocalized());
		stringsOutputA[3] = "";
		stringsOutputA[4] = "";

		// The x, + and = prefixes present the values as a breakdown ending in the total from
		// GetTryPoints.
		stringsOutputB[0] = Stage.instance.GetTryPoints_LunaPart().ToString();
		stringsOutputB[1] = "x" + Stage.instance.GetTryPoints_MissionMult().ToString();
		stringsOutputB[2] = "x" + Stage.instance.GetTryPoints_ScenarioMult().ToString();
		stringsOutputB[3] = "+" + Stage.instance.GetTryPoints_MiscParts().ToString();
		stringsOutputB[4] = "= " + Stage.instance.GetTryPoints().ToString();

		//Display text
		for (int i = 0; i < labelsStatic.Length; i++) {
			if(!ShouldStillAnimate()) {
				break;
			}
			yield return StartCoroutine(AddWordToText(stringsStatic[i], labelsStatic[i], 0.02f)); 
			if(!ShouldStillAnimate()) {
				break;
			}
			
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
			
			if(!ShouldStillAnimate()) {
				break;
			}
			AudioManager.OneShot("GUIPay");
			labelsOutputA[i].Text = stringsOutputA[i];
			labelsOutputB[i].Text = stringsOutputB[i];
			
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.3f));
			yield return new WaitForEndOfFrame();
		}

		//Before waiting for output, do a complete output update
		for (int i = 0; i < labelsStatic.Length; i++) {
			labelsOutputA[i].Text = stringsOutputA[i];
			labelsOutputB[i].Text = stringsOutputB[i];
			labelsStatic[i].Text = stringsStatic[i];
		}

		//Wait until a button has been tapped
		while (result == -1) {
			yield return new WaitForEndOfFrame ();
		}

		//Give result back
		if (_f != null) {
			_f (result);
		}
	}
	
	public override void Finish() {
		if (panel1_ClearByGiveUp.gameObject.activeSelf) {
			panel1_ClearByGiveUp.Dismiss();
		}
		if (panel1_ClearByTimer.gameObject.activeSelf) {
			panel1_ClearByTimer.Dismiss();
		}
		if (panel2.gameObject.activeSelf) {
			panel2.Dismiss();
		}
		base.Finish();
		EntityEventListener.DistributeEvent (RFMNotifications.OnUIClosed, HUDElements.StageClearWindow.ToString());
	}



	public void OnButtonTap(object sender) {
		result = 0;
	}
	/// <summary>
	/// Stores how the stage ended, which picks the intro panel, and the callback that receives
	/// result.
	/// </summary>
	public void SetupDialog(bool didClearByTimer, bool firstClear, Action<int> f = null) {
		this._didClearByTimer = didClearByTimer;
		this._f = f;
	}

	/// <summary>
	/// Reveals text one character at a time. Characters from "[" through "]" are added without
	/// waiting or sound, so markup tags appear in a single frame. Empty text returns at once, and
	/// the loop stops early once result leaves -1.
	/// </summary>
	IEnumerator AddWordToText(string text, SpriteText spriteText, float speed) {
		if (text.Length <= 0) {
			yield break;
		}
		bool done = false;
		int currentPosition = 0;
		bool insideTag = false;
		string currentText = string.Empty;
		spriteText.Text = "";
		while (!done) {
			string newText = text.Substring(currentPosition, 1);
			if (!insideTag) {
				if (newText == "[") {
					insideTag = true;
				}
			} else {
				if (newText == "]") {
					insideTag = false;
				} 
			}
			currentText += newText;
			currentPosition++;
			spriteText.Text = currentText;
			if (currentPosition >= text.Length) {
				currentPosition = text.Length;
				done = true;
			} else if (!ShouldStillAnimate()) {
				done = true;
			} else {
				if (!insideTag) {
					if (ShouldStillAnimate()) {
						float timeWaiter = Time.realtimeSinceStartup;
						// Waits speed seconds of real time, yielding at the end of each frame.
						while (Time.realtimeSinceStartup < (speed + timeWaiter)) {
							if (ShouldStillAnimate()) {
								yield return new WaitForEndOfFrame();
							}
						}
					}
					typingSound1 = !typingSound1;
					if (typingSound1) {
						AudioManager.OneShot("DialogTypingSound1");
					} else {
						AudioManager.OneShot("DialogTypingSound2");
					}
				}
			}
		}
	}
	/// <summary>
	/// True only while no tap has set result.
	/// </summary>
	bool ShouldStillAnimate() {
		return result == -1;
	}

	public void OnFacebookButtonTapped(object sender) {
		// Shares the total try points, formatted into a localized default message.
		SNSFacebookFeature.instance.PostMessage(string.Format(Language.Get("FacebookDefaultMsg", "CommonStrings"), Stage.instance.GetTryPoints()));
	}
	public void OnTwitterButtonTapped(object sender) {
		SNSTwitterFeature.instance.PostMessage(string.Format(Language.Get("TwitterDefaultMsg", "CommonStrings"), Stage.instance.GetTryPoints()));
	}
}
