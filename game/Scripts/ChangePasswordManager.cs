/*
 * Lets the signed-in player change their account password. Start shows the first panel and the
 * stored email. Submit checks the new password on the device, and only an entry that passes is
 * sent to CustomDB.Instance.ChangePassword, with OnChangePasswordComplete as the callback. That
 * callback turns the server's reply into a dialog and usually loads the MyPage scene once the
 * dialog is closed.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class ChangePasswordManager : MonoBehaviour {

	public GameObject sceneRoot;
	
	static IAdditiveSceneManager _instance;
	static AdditiveSceneManagerDelegate _hidCallback;
	static AdditiveSceneManagerDelegate _displayedCallback;

	public RunForMoneyDialogBox dialogBox;
	public UIPanelManager panelManager;
	public UIPanel[] panels;
	public UITextField passwordField;
	public UITextField confirmPasswordField;
	public UITextField oldPasswordField;
	public SpriteText userEmail;
	
	// Use this for initialization
	void Start () {
		// The first panel is brought in only when it is inactive, so a panel that is already
		// showing is not brought in a second time.
		if (!panels[0].gameObject.activeSelf){
			panels[0].BringIn();
		}
		userEmail.Text = PlayerData.instance.email;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void Submit(){
		bool isValid = false;
		// The pattern is anchored at both ends, so every character must be a letter, a digit or
		// one of _ . + - for the password to count as valid.
		Regex re = new Regex("^[a-zA-Z0-9_.+-]*$");
		if (re.IsMatch(passwordField.Text))
			isValid = true;
		
		// The mismatch check runs first. For example, "abc" against "abd" reports the confirm
		// error, even though "abc" is also too short.
		if (passwordField.Text != confirmPasswordField.Text){
			StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get("REG_ERROR_PWD_CONFIRM", "AccountTransferUI"), 
			                                  new string[]{Language.Get("Ok", "CommonStrings")}, null,
				                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
		}else if (passwordField.Text.Length < 6 || !isValid){
			// This branch is reached when both fields match but the password is under 6 characters
			// or has a character outside the pattern. For example, "pass word" fails on the space.
			// Both cases show the same REG_ERROR_PWD_LEN message.
			StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get("REG_ERROR_PWD_LEN", "AccountTransferUI"), 
			                                  new string[]{Language.Get("Ok", "CommonStrings")}, null,
				                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
		}else{
			// The new password goes first and the old one second. The stored email is lowercased
			// before it is sent.
			CustomDB.Instance.ChangePassword(passwordField.Text, oldPasswordField.Text, PlayerData.instance.email.ToLower(), OnChangePasswordComplete);
		}
	}
	
	void OnChangePasswordComplete(bool isSuccess, CustomDBResponse response)
	{
		// When isSuccess is false the request itself failed. That case is only logged, with no
		// dialog, and the player stays on this screen.
		if (isSuccess)
		{
			// A completed request can still carry an error code. An empty error string is what
			// marks the change as done.
			if( response.error != string.Empty )
			{
				string errorCode = response.error;
				// Codes that have a localized string show that text. Unknown codes are shown raw
				// in the dialog body.
				if (Language.Has(errorCode, "AccountTransferUI")){
						StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get(errorCode, "AccountTransferUI"), 
					                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj)=>
					                                  {
						                                  // For a wrong old password or an unknown email,
						                                  // closing the dialog leaves the player here to try
						                                  // again. Any other known code returns to MyPage.
						                                  if (errorCode == "REG_ERROR_OLD_PWD" || errorCode == "REG_ERROR_EMAIL_NOT_EXIST")
						                                  {
						                                  }
						                                  else
						                                  {
							                                  Application.LoadLevel("MyPage");
						                                  }
					                                  },
					                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
				}else{
					StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), errorCode, 
				                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj)=> {
						Application.LoadLevel("MyPage");
					},
					                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
				}
			}else{
				StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_SuccessDialogTitle", "AccountTransferUI"), Language.Get("Register_ChangePasswordSuccess", "AccountTransferUI"), 
				                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj) => {
					Application.LoadLevel("MyPage");
				},
					                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
			}
		}
		else
		{
			Debug.Log("REQUEST ERROR");
		}
	}
		
	void BackButton(){
		Application.LoadLevel("MyPage");
	}
}
