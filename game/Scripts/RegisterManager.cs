/*
 * Runs a three-panel account registration. Panel 0 leads to a form on panel 1, whose Done step
 * validates input and fills the confirmation labels on panel 2, and panel 2's Done sends the
 * registration to the server. Validation returns the first failing rule's localized message, or an
 * empty string when all rules pass. The server is asked asynchronously whether the email is taken;
 * while it answers, the email field is swapped for a read-only label and a loading indicator, and
 * the answer is kept in _emailExistCheckingMsg and _isCheckingEmailExist.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class RegisterManager : MonoBehaviour, IAdditiveSceneManager
{
	public GameObject sceneRoot;
	static private IAdditiveSceneManager _instance = null;
	static private AdditiveSceneManagerDelegate _hidCallback = null;
	static private AdditiveSceneManagerDelegate _displayedCallback = null;

	public UIPanelManager panelManager;
	public UIPanel[] panels;
	public UIBistateInteractivePanel secretQuestionDropdown;
	public UIScrollList secretQuestionScrollList;
	public GameObject secretQuestionListItemPrefab;
	public RunForMoneyDialogBox dialogBox;

	public UITextField emailField;
	public UITextField confirmEmailField;
	public UITextField passwordField;
	public UITextField confirmPasswordField;

	public SpriteText secretQuestionText;
	public UITextField secretAnswerField;
	public SpriteText errorMessageLabel;
	public SpriteText emailInputText;
	public GameObject loadingGO;

	public SpriteText finalEmail;
	public SpriteText finalPassword;
	public SpriteText finalSecretQuestion;
	public SpriteText finalSecretAnswer;

	/// <summary>
	/// Set once the server has answered the existence check with true or false, so later
	/// validations skip asking again; editing the email clears it.
	/// </summary>
	bool _isCheckingEmailExist = false;
	/// <summary>
	/// Localized message from the last existence check; empty when the email is free or no answer
	/// has arrived.
	/// </summary>
	string _emailExistCheckingMsg = string.Empty;
	/// <summary>
	/// Key of the chosen question as text, such as "3"; empty until one is tapped, which validation
	/// rejects.
	/// </summary>
	string secretQuestionId = string.Empty;

	void Start()
	{
		if (!panels[0].gameObject.activeSelf)
			((UIPanelBase)panels[0]).BringIn();
	}

	void Panel1Back()
	{
		LevelLoader.LoadLevel("MyPage", true);
	}

	void Panel1Done()
	{
		panels[0].gameObject.SetActive(false);
		((UIPanelBase)panels[1]).BringIn();
	}

	void Panel2Back()
	{
		panels[1].gameObject.SetActive(false);
		((UIPanelBase)panels[0]).BringIn();
	}

	void Panel2Done()
	{
		string tempErrorMessage = ErrorChecking();
		errorMessageLabel.Text = tempErrorMessage;

		// Any message keeps the user on the form; on success the label is cleared by assigning the
		// empty result.
		if (tempErrorMessage != string.Empty)
			return;

		panels[1].gameObject.SetActive(false);
		((UIPanelBase)panels[2]).BringIn();

		finalEmail.Text = emailField.Text.Trim().ToLower();
		finalPassword.Text = passwordField.Text.Trim();
		finalSecretQuestion.Text = secretQuestionText.Text.Trim();
		finalSecretAnswer.Text = secretAnswerField.Text.Trim();
	}

	void Panel3Back()
	{
		panels[2].gameObject.SetActive(false);
		((UIPanelBase)panels[1]).BringIn();
	}

	/// <summary>
	/// Sends the live field values, trimmed and with the email lowercased, rather than the
	/// confirmation labels.
	/// </summary>
	void Panel3Done()
	{
		// register on server
		CustomDB.Instance.RegisterUser(emailField.Text.Trim().ToLower(), passwordField.Text.Trim(), secretQuestionId, secretAnswerField.Text.Trim(), OnRegisteringComplete);
	}

	public void Dropdown()
	{
		UIPanelBase myPanelBase = (UIPanelBase)secretQuestionDropdown;
		myPanelBase.BringIn();
		secretQuestionDropdown.transform.localScale = Vector3.one;

		// Cleared first so reopening the dropdown does not duplicate entries.
		secretQuestionScrollList.ClearList(true);

		Hashtable tempSecretQuestionList = SecretQuestionList();
		
		foreach (object item in tempSecretQuestionList.Keys)
		{
			GameObject obj = Instantiate(secretQuestionListItemPrefab) as GameObject;
			UIButton btn = obj.transform.GetComponentInChildren<UIButton>();
			btn.AddInputDelegate(DropdownSecretQuestionTapped);
			// The key as text becomes secretQuestionId when this button is tapped.
			btn.data = item.ToString();
			btn.Text = tempSecretQuestionList[item].ToString();
			secretQuestionScrollList.AddItem(obj);
		}
		
		// Calls ReClipItems on the list by name after a 0.1 second delay rather than at once.
		secretQuestionScrollList.Invoke("ReClipItems", 0.1f);
	}

	Hashtable SecretQuestionList()
	{
		Hashtable hashtable = new Hashtable();
		// Eight questions keyed 0 to 7, localized from Question_00 to Question_07.
		for (int i = 0; i < 8; i++)
			hashtable.Add(i, Language.Get("Question_0" + i, "AccountTransferUI"));
		return hashtable;
	}

	void DropdownSecretQuestionTapped(ref POINTER_INFO ptr)
	{
		// Only taps select a question; other pointer events are ignored.
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		UIButton btn = (UIButton)ptr.targetObj;
		secretQuestionId = btn.data as string;
		secretQuestionText.Text = btn.Text;
	}

	void OnEmailInput()
	{
		// The email changed, so the stored existence answer no longer applies and the next check
		// asks the server again.
		_isCheckingEmailExist = false;
		string tempErrorMessage = ErrorChecking_EmailOnly();
		errorMessageLabel.Text = tempErrorMessage;
	}

	void OnEmailConfirmInput()
	{
		string tempErrorMessage = ErrorChecking_EmailOnly();
		errorMessageLabel.Text = tempErrorMessage;
	}

	string ErrorChecking_EmailOnly()
	{
		string StrCheck;
		StrCheck = "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$";
		if (!Regex.IsMatch(emailField.Text.Trim(), StrCheck))
		{
			return Language.Get("REG_ERROR_EMAIL_FORMAT", "AccountTransferUI");
		}

		if (emailField.Text.Trim().ToLower() != confirmEmailField.Text.Trim().ToLower())
		{
			return Language.Get("REG_ERROR_EMAIL_CONFIRM", "AccountTransferUI");
		}

		// email checking
		if (emailField.gameObject.activeSelf && !_isCheckingEmailExist)
		{
			emailExistedChecking();
		}

		if (_emailExistCheckingMsg != string.Empty)
			return _emailExistCheckingMsg;

		return string.Empty;
	}

	string ErrorChecking()
	{
		bool isPasswordAlphaNumeric = false;
		// Allows the empty string; the length check below rejects passwords under six characters.
		// "abc12!" fails here because of the '!'.
		Regex alphanumeric = new Regex(@"^[a-zA-Z0-9_.+-]*$");
		if (alphanumeric.IsMatch(passwordField.Text))
			isPasswordAlphaNumeric = true;

		// check emial format
		string StrCheck;
		StrCheck = "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$";
		if (!Regex.IsMatch(emailField.Text.Trim(), StrCheck))
		{
			return Language.Get("REG_ERROR_EMAIL_FORMAT", "AccountTransferUI");
		}

		if (emailField.Text.Trim().ToLower() != confirmEmailField.Text.Trim().ToLower())
		{
			return Language.Get("REG_ERROR_EMAIL_CONFIRM", "AccountTransferUI");
		}		
		
		if (!isPasswordAlphaNumeric)
		{
			return Language.Get("REG_ERROR_PWD_ALPHANUM", "AccountTransferUI");
		}

		if (passwordField.Text.Length < 6)
		{
			return Language.Get("REG_ERROR_PWD_LEN", "AccountTransferUI");
		}
		
		// Exact comparison, untrimmed and case-sensitive, unlike the email confirmation.
		if (confirmPasswordField.Text != passwordField.Text)
		{
			return Language.Get("REG_ERROR_PWD_CONFIRM", "AccountTransferUI");
		}
		
		if (secretQuestionId == string.Empty)
		{
			return Language.Get("REG_ERROR_QUESTION_REQUIRE", "AccountTransferUI");
		}
		
		if (secretAnswerField.Text.Trim() == string.Empty)
		{
			return Language.Get("REG_ERROR_ANSWER_REQUIRE", "AccountTransferUI");
		}

		// email checking
		if (emailField.gameObject.activeSelf && !_isCheckingEmailExist)
		{
			emailExistedChecking();
		}

		if (_emailExistCheckingMsg != string.Empty)
			return _emailExistCheckingMsg;

		return string.Empty;
	}

	void emailExistedChecking()
	{
		emailInputText.Text = emailField.Text;
		emailInputText.gameObject.SetActive(true);
		emailField.gameObject.SetActive(false);
		loadingGO.SetActive(true);

		// Cleared before the request so a message from an earlier email is not reported.
		_emailExistCheckingMsg = string.Empty;

		CustomDB.Instance.ValidatingEmail(emailField.Text.Trim().ToLower(), OnEmailCheckingComplete);
	}
	
	void OnRegisteringComplete(bool isSuccess, CustomDBResponse response)
	{
		if (!isSuccess)
		{
			Debug.Log("REQUEST ERROR");
			return;
		}

		// Only an empty error string counts as success.
		if (response.error == string.Empty)
		{
			PlayerData.instance.email = emailField.Text.Trim().ToLower();
			PlayerData.instance.SavePlayerDataToPlayerPrefs();

			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_SuccessDialogTitle", "AccountTransferUI"),
					Language.Get("Register_SuccessDialogMsg", "AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj) => { Game.instance.needSync = true; Application.LoadLevel("MyPage"); },
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
				));
		}
		else
		{
			string errorCode = response.error;

			if (Language.Has(errorCode, "AccountTransferUI"))
			{
				StartCoroutine(
					dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"),
					Language.Get(errorCode,"AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj) =>
		   			{
						// For these two codes, OK leaves the user on this screen to change the
						// email; any other known code uploads player data and returns to MyPage.
						if (errorCode == "REG_ERROR_REGISTERED" || errorCode == "REG_ERROR_EMAIL") 
							return;
					
						SyncManager.instance.UploadPlayerData();					
						Application.LoadLevel("MyPage");
					},
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					)
				);
			}
			else
			{
				// Unknown codes are shown raw, without translation.
				StartCoroutine(
					dialogBox.DoDialog(	
					0.0f,
					Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"),
					errorCode,
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj) => { Application.LoadLevel("MyPage"); },
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					)
				);
			}
		}
	}

	void OnEmailCheckingComplete(bool isSuccess, CustomDBResponse response)
	{
		if (isSuccess)
		{
			// "true" means the email is already registered and "false" that it is free; any other
			// value reports a database error and leaves the flag unset, so the check runs again.
			if (response.return_value == "true")
			{
				_emailExistCheckingMsg = Language.Get("REG_ERROR_EMAIL", "AccountTransferUI");
				_isCheckingEmailExist = true;
			}
			else if (response.return_value == "false")
			{
				_emailExistCheckingMsg = string.Empty;
				_isCheckingEmailExist = true;
			}
			else
			{
				_emailExistCheckingMsg = Language.Get("REG_ERROR_DB", "AccountTransferUI");
			}
		}

		// On a failed request nothing is stored: the message was cleared when the check began and
		// the flag stays false, so the label is untouched and the next validation retries.
		if (_emailExistCheckingMsg != string.Empty)
		{
			errorMessageLabel.Text = _emailExistCheckingMsg;
		}

		// The field and loader are restored on every outcome.
		loadingGO.SetActive(false);
		emailField.gameObject.SetActive(true);
		emailInputText.gameObject.SetActive(false);
	}

	// Displays any hidden UI and calls the displayedCallback delegate
	public void Display() { sceneRoot.SetActive(true); Debug.LogError(_displayedCallback); if (_displayedCallback != null) _displayedCallback(); }
	// Hides any hidden UI and calls the hidCallback delegate
	public void Hide() { sceneRoot.SetActive(false); if (_hidCallback != null) _hidCallback(); }
}
