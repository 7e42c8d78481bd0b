/*
 * Lets the player set or remove a lock code stored in PlayerData.parentalLockVal, and shows the
 * locked or unlocked part of the panel to match. A tap starts one of two coroutines, chosen by
 * whether a code is stored. New-code entry asks for the code twice and saves it only when both
 * entries match. Removal asks for the current code and clears it on a match. Each flow waits on
 * keypad and message dialogs in turn and ends by refreshing the panel from the stored value.
 */
using System.Collections;
using UnityEngine;

public class ParentalSettingsUIManager : MonoBehaviour{
	public GameObject parentalSectionLockedGO;
	public GameObject parentalSectionUnlockedGO;
	
	public RunForMoneyDialogBox genericDialog;
	public ParentalSettingKeypadPopup parentalLockPopup;
	
	/// <summary>
	/// Flow state for DoNewCodeEntry, written from the dialog callbacks and read after each dialog
	/// finishes; it is reset at the start of each run because the fields outlive it.
	/// </summary>
	private bool parentalNewCode_OkTapped;
	private string parentalNewCode_NewString;
	private bool parentalNewCode_StringsMatch = true;
	
	
	
	void Start(){
		UpdateParentalSection();
		// Reads the stored value again after one second, so a change made in that time still
		// shows.
		Invoke("UpdateParentalSection", 1.0f);
	}
	
	
	
	void UpdateParentalSection(){
		string val = PlayerData.instance.parentalLockVal;
		// Null and empty both count as no lock, which is why removal stores string.Empty.
		if(string.IsNullOrEmpty(val)){
			parentalSectionUnlockedGO.SetActive(true);
			parentalSectionLockedGO.SetActive(false);
		}
		else{
			parentalSectionUnlockedGO.SetActive(false);
			parentalSectionLockedGO.SetActive(true);
		}
	}
	
	
	
	IEnumerator DoNewCodeEntry(){
		parentalNewCode_OkTapped = false;
		parentalNewCode_StringsMatch = true;
		parentalNewCode_NewString = null;
		
		// Button index 1 is Ok; on Cancel the flag stays false and the flow skips straight to the
		// refresh.
		yield return StartCoroutine(parentalLockPopup.DoDialog(0,
			Language.Get("Parental_InputNewCodeDlgTitle", "MyPageUI"),
			Language.Get("Parental_InputNewCodeDlgMsg", "MyPageUI"),
			new string[]{Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings")},
			delegate(int obj) {
				if(obj == 1){
					parentalNewCode_NewString = parentalLockPopup.GetInput();
					parentalNewCode_OkTapped = true;
				}
			}
		));
		
		// An empty first entry ends the flow without asking for the repeat.
		if(parentalNewCode_OkTapped && !string.IsNullOrEmpty(parentalNewCode_NewString)){
			
			yield return StartCoroutine(parentalLockPopup.DoDialog(0,
				Language.Get("Parental_RepeatNewCodeDlgTitle", "MyPageUI"),
				Language.Get("Parental_RepeatNewCodeDlgMsg", "MyPageUI"),
				new string[]{Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings")},
				delegate(int obj) {
					if(obj == 1){
						parentalNewCode_OkTapped = true;
						// The code is saved and persisted only here, when the repeat equals the
						// first entry; a mismatch leaves the stored value untouched.
						if(parentalNewCode_NewString != parentalLockPopup.GetInput()){
							parentalNewCode_StringsMatch = false;
						}
						else{
							parentalNewCode_StringsMatch = true;
							parentalNewCode_OkTapped = true;
							
							PlayerData.instance.parentalLockVal = parentalNewCode_NewString;
							
							PlayerData.instance.SavePlayerDataToPlayerPrefs();
						}
					}
					else{
						parentalNewCode_OkTapped = false;
						parentalNewCode_StringsMatch = true;
					}
				}
			));
			
			// Cancel on the repeat clears OkTapped, so neither result message appears.
			if(parentalNewCode_OkTapped && !parentalNewCode_StringsMatch){
				yield return StartCoroutine(genericDialog.DoDialog(0,
					Language.Get("Parental_NewCodesNoMatchDlgTitle", "MyPageUI"),
					Language.Get("Parental_NewCodesNoMatchDlgMsg", "MyPageUI"),
					new string[]{Language.Get("Ok", "CommonStrings")}
				));
			}
			else if(parentalNewCode_OkTapped && parentalNewCode_StringsMatch){
				yield return StartCoroutine(genericDialog.DoDialog(0,
					Language.Get("Parental_NewCodeAcceptedDlgTitle", "MyPageUI"),
					string.Format(Language.Get("Parental_NewCodeAcceptedDlgMsg", "MyPageUI"), parentalNewCode_NewString),
					new string[]{Language.Get("Ok", "CommonStrings")}
				));
			}
		}
		
		UpdateParentalSection();
	}
	
	
	
	IEnumerator DoRemoveCodeEntry(){
		// Captured before the dialog, so the entry is compared with the code that was set when the
		// flow began.
		string currentParentalLock = PlayerData.instance.parentalLockVal;
		
		bool showErrorMsg = false;
		bool okTapped = false;
		yield return StartCoroutine(parentalLockPopup.DoDialog(0,
			Language.Get("Parental_InputOldCodeDlgTitle", "MyPageUI"),
			Language.Get("Parental_InputOldCodeDlgMsg", "MyPageUI"),
			new string[]{Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings")},
			delegate(int obj) {
				if(obj == 1){
					okTapped = true;
					string code = parentalLockPopup.GetInput();
					// A match clears and saves the lock; a wrong code only raises the error flag
					// and leaves the lock in place.
					if(code == currentParentalLock){
						PlayerData.instance.parentalLockVal = string.Empty;
						PlayerData.instance.SavePlayerDataToPlayerPrefs();
					}
					else{
						showErrorMsg = true;
					}
				}
				else{
					showErrorMsg = false;
					okTapped = false;
				}
			}
		));
		
		if(okTapped){
			if(showErrorMsg){
				yield return StartCoroutine(genericDialog.DoDialog(0,
					Language.Get("Parental_OldCodeIncorrectDlgTitle", "MyPageUI"),
					Language.Get("Parental_OldCodeIncorrectDlgMsg", "MyPageUI"),
					new string[]{Language.Get("Ok", "CommonStrings")}
				));
			}
			else{
				yield return StartCoroutine(genericDialog.DoDialog(0,
					Language.Get("Parental_LockRemovedDlgTitle", "MyPageUI"),
					Language.Get("Parental_LockRemovedDlgMsg", "MyPageUI"),
					new string[]{Language.Get("Ok", "CommonStrings")}
				));
			}
		}
		
		UpdateParentalSection();
	}
	
	
	
	public void ParentalSettingsButtonTap(object sender){
		string val = PlayerData.instance.parentalLockVal;
		// Because the choice depends on the stored value, the same button sets a code when none
		// exists and removes it otherwise.
		if(string.IsNullOrEmpty(val)){
			StartCoroutine("DoNewCodeEntry");
		}
		else{
			StartCoroutine("DoRemoveCodeEntry");
		}
		UpdateParentalSection();
	}
	
	
	
	
}
