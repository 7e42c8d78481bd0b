/*
 * Requests a password reset by email, secret question and answer. Submit checks that a question is
 * chosen, the answer is not blank and the email matches the format; it shows an error dialog and
 * stops at the first failure, otherwise it calls the server. OnResetPasswordComplete shows the
 * result and in most cases returns to Title. The dropdown lists eight localized questions and
 * stores the tapped one's key as secretQuestionId.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ForgotPasswordManager : MonoBehaviour
{
	public GameObject sceneRoot;
	static private IAdditiveSceneManager _instance = null;
	static private AdditiveSceneManagerDelegate _hidCallback = null;
	static private AdditiveSceneManagerDelegate _displayedCallback = null;
	public RunForMoneyDialogBox dialogBox;
	public UIPanelManager panelManager;
	public UIPanel[] panels;
	public UIBistateInteractivePanel secretQuestionDropdown;
	public UIScrollList secretQuestionScrollList;
	public GameObject secretQuestionListItemPrefab;
	public SpriteText secretQuestionText;
	public UITextField emailField;
	public UITextField answerField;

	/// <summary>
	/// Question key as text, such as "5"; empty until a dropdown item is tapped.
	/// </summary>
	string secretQuestionId = string.Empty;

	void Start()
	{

	}

	void Update()
	{

	}

	void Submit()
	{
		// check emial format
		string StrCheck;
		StrCheck = "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$";
		// Checks run question, answer, then email, so only the first problem is reported.
		if (secretQuestionId == string.Empty)
		{
			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					Language.Get("REG_ERROR_QUESTION_REQUIRE","AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					));
			return;
		}

		if (answerField.Text.Trim() == string.Empty)
		{
			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					Language.Get("REG_ERROR_ANSWER_REQUIRE","AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					));
			return;
		}

		// The email is lowercased before matching; the pattern accepts both cases anyway.
		if (!Regex.IsMatch(emailField.Text.Trim().ToLower(), StrCheck))
		{
			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"),
					Language.Get("REG_ERROR_EMAIL_FORMAT", "AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					)
					);
			return;
		}

		CustomDB.Instance.ForgotPassword(
			emailField.Text.Trim().ToLower(),
			secretQuestionId,
			answerField.Text.Trim(),
			OnResetPasswordComplete
			);
	}

	void OnResetPasswordComplete(bool isSuccess, CustomDBResponse response)
	{
		// A failed request is only logged; no dialog appears and the user stays on the form.
		if (!isSuccess)
		{
			Debug.Log("REQUEST ERROR");
			return;
		}

		// Only an empty error string counts as success; OK then loads Title.
		if (response.error == string.Empty)
		{
			StartCoroutine(
				dialogBox.DoDialog(
				0.0f,
				Language.Get("Register_SuccessDialogTitle","AccountTransferUI"),
				Language.Get("Register_ForgotPasswordSuccess","AccountTransferUI"),
				new string[] { Language.Get("Ok", "CommonStrings") },
				(int obj) => { Application.LoadLevel("Title"); },
				SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
				350.0f, 525.0f
				)
			);
		}
		else
		{
			string errorCode = response.error;

			if (Language.Has(errorCode, "AccountTransferUI"))
			{
				StartCoroutine(
					dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					Language.Get(errorCode,"AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj) =>
						{
							// A wrong answer keeps the user on this screen to retry; other known
							// codes return to Title.
							if (errorCode == "REG_ERROR_INV_ANSWER")
								return;
							else
								Application.LoadLevel("Title");
						},
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					)
				);
			}
			else
			{
				// Untranslated codes are shown raw and also return to Title.
				StartCoroutine(
					dialogBox.DoDialog(	
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					errorCode,
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj) => { Application.LoadLevel("Title"); },
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					)
				);
			}
		}
	}

	public void Dropdown()
	{
		UIPanelBase myPanelBase = (UIPanelBase)secretQuestionDropdown;
		myPanelBase.BringIn();
		secretQuestionDropdown.transform.localScale = Vector3.one;

		// Cleared first so reopening the dropdown does not add the questions twice.
		secretQuestionScrollList.ClearList(true);

		Hashtable tempSecretQuestionList = SecretQuestionList();
		
		foreach (object item in tempSecretQuestionList.Keys)
		{
			GameObject obj = Instantiate(secretQuestionListItemPrefab) as GameObject;
			UIButton btn = obj.transform.GetComponentInChildren<UIButton>();
			btn.AddInputDelegate(DropdownSecretQuestionTapped);
			// The key 0 to 7 as text, read back as the question id on tap.
			btn.data = item.ToString();
			btn.Text = tempSecretQuestionList[item].ToString();
			secretQuestionScrollList.AddItem(obj);
		}
		
		// Runs ReClipItems on the list by name after a 0.1 second delay.
		secretQuestionScrollList.Invoke("ReClipItems", 0.1f);
	}

	Hashtable SecretQuestionList()
	{
		Hashtable hashtable = new Hashtable();
		// Question_00 to Question_07 from AccountTransferUI.
		for (int i = 0; i < 8; i++)
			hashtable.Add(i, Language.Get("Question_0" + i, "AccountTransferUI"));
		return hashtable;
	}

	void DropdownSecretQuestionTapped(ref POINTER_INFO ptr)
	{
		// Pointer events other than taps leave the selection unchanged.
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		UIButton btn = (UIButton)ptr.targetObj;
		secretQuestionId = btn.data as string;
		secretQuestionText.Text = btn.Text;
	}

	void Back()
	{
		LevelLoader.LoadLevel("Title");
	}
}
