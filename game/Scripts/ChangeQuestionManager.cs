/*
 * Lets the player change their secret question and answer. Dropdown fills a scroll list with eight
 * localized questions. Tapping one stores its index, as a string, in secretQuestionId and shows
 * its text. Submit needs a chosen question and a non-blank answer before it calls
 * CustomDB.Instance.ChangeSecretQuestion with the password. OnChangeQuestionComplete then reports
 * the result and usually returns to MyPage.
 */
using UnityEngine;
using System.Collections;
using System;

public class ChangeQuestionManager : MonoBehaviour {

	public GameObject sceneRoot;
	
	static IAdditiveSceneManager _instance;
	static AdditiveSceneManagerDelegate _hidCallback;
	static AdditiveSceneManagerDelegate _displayedCallback;
	
	public RunForMoneyDialogBox dialogBox;
	
	public UIPanelManager panelManager;
	public UIPanel[] panels;
	
	public UIBistateInteractivePanel secretQuestionDropdown;
	public UIScrollList secretQuestionScrollList;
	public GameObject secretQuestionListItemPrefab;
	public UITextField passwordField;
	public SpriteText userEmail;
	
	public SpriteText secretQuestionText;
	public UITextField secretAnswerField;
	
	
	/// <summary>
	/// This stays empty until a question is tapped in the dropdown. Submit reads empty as "no
	/// question chosen". Once set it holds the Hashtable key as text, such as "3".
	/// </summary>
	string secretQuestionId = string.Empty;
	
	// Use this for initialization
	void Start () {
		if (!panels[0].gameObject.activeSelf){
			panels[0].BringIn();
		}

		userEmail.Text = PlayerData.instance.email;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Submit(){
		// The question is checked before the answer, so with both missing only the question error
		// appears.
		if (secretQuestionId == string.Empty){
			StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get("REG_ERROR_QUESTION_REQUIRE", "AccountTransferUI"), 
			                                  new string[]{Language.Get("Ok", "CommonStrings")}, null,
				                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
		}else if(secretAnswerField.Text.Trim() == string.Empty){
			// Trim makes an answer of only spaces count as missing. The answer itself is still
			// sent untrimmed.
			StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get("REG_ERROR_ANSWER_REQUIRE", "AccountTransferUI"), 
			                                  new string[]{Language.Get("Ok", "CommonStrings")}, null,
				                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
		}else{
			// Unlike the answer, the password field goes through with no check on the device. The
			// email is sent as stored, without lowercasing.
			CustomDB.Instance.ChangeSecretQuestion(passwordField.Text, secretQuestionId, secretAnswerField.Text, PlayerData.instance.email, OnChangeQuestionComplete);
		}
	}
	
	void OnChangeQuestionComplete(bool isSuccess, CustomDBResponse response)
	{
		if (isSuccess)
		{
			// An empty error string means the question was changed. Anything else is an error code
			// from the server.
			if( response.error != string.Empty )
			{
				string errorCode = response.error;
				if (Language.Has(errorCode, "AccountTransferUI")){
					StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_ErrorDialogTitle", "AccountTransferUI"), Language.Get(errorCode, "AccountTransferUI"), 
					                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj)=>{
						                                  
						// A wrong password or an unknown email keeps the player on this screen
						// after the dialog. Other known codes return to MyPage.
						if (errorCode == "REG_ERROR_PWD" || errorCode == "REG_ERROR_EMAIL_NOT_EXIST")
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
					                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj)=>
					                                  {
						Application.LoadLevel("MyPage");
					},
					                                  SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
				}
			}else{
				StartCoroutine(dialogBox.DoDialog(0f, Language.Get("Register_SuccessDialogTitle", "AccountTransferUI"), Language.Get("Register_ChangeQuestionSuccess", "AccountTransferUI"), 
				                                  new string[]{Language.Get("Ok", "CommonStrings")}, (obj) =>
				                                  {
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
	
	/// <summary>
	/// Each call rebuilds the dropdown from scratch. The list is cleared first, so opening it again
	/// does not stack duplicate rows.
	/// </summary>
	public void Dropdown(){
		secretQuestionDropdown.BringIn();
		secretQuestionDropdown.transform.localScale = Vector3.one;
		secretQuestionScrollList.ClearList(true);
		
		Hashtable questionList = SecretQuestionList();
		
		// Hashtable does not define an enumeration order, so the rows need not appear in key order
		// 0 to 7.
		foreach (object key in questionList.Keys){
			GameObject dashboxOB = Instantiate(secretQuestionListItemPrefab) as GameObject;
			UIButton questionText = dashboxOB.transform.GetComponentInChildren<UIButton>();
			
			questionText.AddInputDelegate(DropdownSecretQuestionTapped);
			// The key is stored as a string on the button. DropdownSecretQuestionTapped reads it
			// back as the question id.
			questionText.data = key.ToString();
			questionText.Text = questionList[key].ToString();
			
			secretQuestionScrollList.AddItem(dashboxOB);
		}
		// ReClipItems is called by name after a 0.1 second delay, once all rows have been added.
		secretQuestionScrollList.Invoke("ReClipItems",0.1f);
	}

	Hashtable SecretQuestionList()
	{
		Hashtable questions = new Hashtable();
		// Builds keys 0 to 7 with text keys Question_00 to Question_07. The "0" prefix is fixed,
		// so an index of 10 would give Question_010.
		for (int idx = 0 ; idx < 8 ; idx++){
			questions.Add(idx, Language.Get("Question_0" + idx.ToString(), "AccountTransferUI"));
		}
		return questions;
	}
	
	void DropdownSecretQuestionTapped(ref POINTER_INFO ptr)
	{
		// Only taps select a question. Other pointer events on the row are ignored.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIButton btn = (UIButton) ptr.targetObj;
			secretQuestionId = btn.data as string;
			secretQuestionText.Text = btn.Text;
		}
	}
	
	void Back(){
		Application.LoadLevel("MyPage");
	}
}
