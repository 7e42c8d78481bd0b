/*
 * Shows one dialog per newly earned title key, one after another, and destroys its own object when
 * the queue is done. StartAchievementPopups runs the Do coroutine unless a static flag says a
 * sequence is already running; in that case the new object destroys itself and its keys are never
 * shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewAchievementEarnedDialogManager : MonoBehaviour
{
	public UIPanel panel;
	public SpriteText dialogTitle;
	public SpriteText achievementTitle;
	public SpriteText achievementDesc;

	public UIButton okButton;	//A one-button dialog for this Achieve notification :). A yes/no will confuse the players I think.
	
	private bool buttonTapped = false;
	private List<string> achievementKeys;
	
	private static bool doingCoroutine = false;
	public void StartAchievementPopups(List<string> newAchievementKeys)
	{
		if (doingCoroutine) {
			Destroy (gameObject);
			return;
		}
		
		achievementKeys = newAchievementKeys;
		
		StartCoroutine( Do() );
	}
	
	private void OnButtonTapped(object sender)
	{
		buttonTapped = true;
	}
	
	private IEnumerator Do()
	{
		doingCoroutine = true;
		
		// Null or blank keys, and keys with no PlayerTitleNames entry, are skipped without a
		// dialog; accepted keys are trimmed and recorded as recently acquired before the dialog
		// opens.
		foreach (string achievementKey in achievementKeys)
		{
			if (string.IsNullOrEmpty(achievementKey))
			{
				continue;
			}

			string key = achievementKey.Trim();

			if (string.IsNullOrEmpty(key))
			{
				continue;
			}

			if (!Language.Has( key, "PlayerTitleNames"))
			{
				continue;
			}

			PlayerData.instance.AddRecentlyAcquireAchievementKey(key);			
			// 1241:新しい称号を獲得しました
			dialogTitle.Text = Language.Get("GotNewAchievementDlgTitle", "MyPageUI");
			achievementTitle.Text = Language.Get( key, "PlayerTitleNames" );
			achievementDesc.Text = Language.Get( key, "PlayerTitleDesc" );			
	        buttonTapped = false;
			okButton.scriptWithMethodToInvoke = this;
			okButton.methodToInvoke = "OnButtonTapped";	
			panel.BringIn();
		
			// Polls once per frame until OnButtonTapped sets the flag, then waits for the dismiss
			// transition and 0.1 seconds before moving to the next key.
			while(!buttonTapped)
			{
				yield return new WaitForEndOfFrame();
			}

			panel.Dismiss();
		
			while (panel.IsTransitioning)
			{
				yield return new WaitForEndOfFrame();
			}

			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.1f));
		}
		
		doingCoroutine = false;
		Destroy (gameObject);
		
		yield return null;
	}
}
