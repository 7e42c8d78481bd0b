/*
 * Runs the settings screen as an additively loaded scene with one live instance at a time, and
 * routes its buttons to panels, scene changes, web pages and social logins. DisplayByLevelName
 * stores the shown and hidden callbacks in static fields, then either shows the existing instance
 * or loads the scene. A newly loaded instance registers itself in Awake and shows itself in Start,
 * so the shown callback fires in both cases. Web pages open through Constants.OpenURL with English
 * and Japanese variants, and the contact and promo pages carry the escaped user name and id.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour, IAdditiveSceneManager {
	public GameObject sceneRoot;
	public RunForMoneyDialogBox genericDialog;
	public UIPanelManager panelManager;
	public UIPanel mainPanel;
	public UIPanel gameSettingsPanel;
	public UIPanel promoListPanel;
	public UIPanel promoEntryPanel;
	public UIButton registerBtn;
	public SpriteText linkedLabel;
	public UIButton changePasswordBtn;
	public UIButton changeQuestionBtn;
	

	/// <summary>
	/// Static so that DisplayByLevelName can tell whether the scene is loaded; cleared in OnDestroy
	/// so a later call loads the scene again.
	/// </summary>
	private static IAdditiveSceneManager _instance;
	private static AdditiveSceneManagerDelegate _hidCallback;
	private static AdditiveSceneManagerDelegate _displayedCallback;
	
	private string _popup = string.Empty;
	
	public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject, AdditiveSceneManagerDelegate onHidCallbackObject){
		// Callbacks are replaced on every call, even when the scene is already loaded.
		_hidCallback = onHidCallbackObject;
		_displayedCallback = onDisplayedCallbackObject;
		// An existing instance is simply shown again. Otherwise the scene loads additively, and
		// its Start calls Display, which fires the stored callback.
		if(_instance != null){
			_instance.Display();
			return;
		}
		//else its not there so we load it
		Application.LoadLevelAdditive(levelName);
	}
	
	void Awake(){
		_instance = this;
	}
	// Use this for initialization
	void Start () {
		Display();
	}

	void OnDestroy(){
		_instance = null;
	}	

	/// <summary>
	/// Shows the root, fires the shown callback, then updates the account buttons each time the
	/// screen appears.
	/// </summary>
	public void Display(){
		sceneRoot.SetActive(true);
		if(_displayedCallback != null){
			_displayedCallback();
		}
		CustomDisplay();
	}
	public void Hide(){
		sceneRoot.SetActive(false);
		if(_hidCallback != null){
			_hidCallback();
		}
	}
    
	void CustomDisplay() 
	{
        // A linked account gets the password and question buttons; an unlinked one gets only the
        // register button.
        registerBtn.gameObject.SetActive(!PlayerData.instance.isAccountLinked);
        changePasswordBtn.gameObject.SetActive(PlayerData.instance.isAccountLinked);
        changeQuestionBtn.gameObject.SetActive(PlayerData.instance.isAccountLinked);
	}
	
	/// <summary>
	/// Hides this root while another additive scene is shown and unblocks input;
	/// OnAdditiveSceneHidden brings the root back.
	/// </summary>
	void OnAdditiveSceneDisplayed(){
		UIManager.instance.blockInput = false;
		sceneRoot.SetActive(false);
	}
	void OnAdditiveSceneHidden(){
		sceneRoot.SetActive(true);
	}
	
	/// <summary>
	/// The message text is ignored, and every callback shows the same success alert through
	/// EtceteraAndroid.
	/// </summary>
	public void OnCustomWebControllerCallback(string msg){
		EtceteraAndroid.showAlert(
			Language.Get("ContactSuccessDlgTitle", "MyPageUI"),
			Language.Get("ContactSuccessDlgMsg", "MyPageUI"),
			Language.Get("Ok", "CommonStrings")
		);
	}
	
	public void BackButtonTapped(object sender){
		AudioManager.OneShot("GUICancel");
		Hide();
	}
	
	public void BackToMainPanelButtonTapped(object sender){
		AudioManager.OneShot("GUICancel");
		panelManager.BringIn(mainPanel);
	}
	
	public void GameSettingsButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		panelManager.BringIn(gameSettingsPanel);
	}

	public void PromoCodeListButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		PromoCodesUIManager pm = GameObject.FindObjectOfType(typeof(PromoCodesUIManager)) as PromoCodesUIManager;
		if(pm != null){
			// The list download starts as the panel opens; after the first successful load this
			// call does nothing.
			pm.UpdateDisplay();
		}
		panelManager.BringIn(promoListPanel);
	}

	public void PromoCodeEntryButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		panelManager.BringIn(promoEntryPanel);
	}
	
	public void Register(object sender) 
	{
		AudioManager.OneShot("GUIButtonPress");
		// Input is blocked before LoadLevel, which replaces every loaded scene, including this
		// one.
		UIManager.instance.blockInput = true;
        Application.LoadLevel("AccountRegister");
	}

    public void ChangePassword(object sender)
    {
		AudioManager.OneShot("GUIButtonPress");
		UIManager.instance.blockInput = true;
        Application.LoadLevel("ChangePassword");
    }

    public void ChangeQuestion(object sender)
    {
		AudioManager.OneShot("GUIButtonPress");
		UIManager.instance.blockInput = true; 
        Application.LoadLevel("ChangeQuestion");
    }
	
	public void QAButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		Constants.OpenURL("http://support.example/cms/contact/?page=faq&lang=en", "http://support.example/cms/contact/?page=faq&lang=ja");
	}
	
	public void TermsOfUseButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		Constants.OpenURL("http://support.example/cms/contact/?page=page-agreement-android&lang=en", "http://support.example/cms/contact/?page=page-agreement-android&lang=ja");
	}
	
	public void SystemDevelopmentTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		Constants.OpenURL("http://support.example/cms/contact/?page=page-law-android&lang=en", "http://support.example/cms/contact/?page=page-law-android&lang=ja");
	}
	public void AboutMonetaryTransactionsButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		Constants.OpenURL("http://support.example/cms/contact/?page=page-payment-android&lang=en", "http://support.example/cms/contact/?page=page-payment-android&lang=ja");
	}
	
	public void CreditsButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
		Constants.OpenURL("http://support.example/cms/contact/?page=page-credits&lang=en", "http://support.example/cms/contact/?page=page-credits&lang=ja");
	}
    public void ContactButtonTap(object sender)
    {
		AudioManager.OneShot("GUIButtonPress");
        string uid = string.Empty;
        if (!string.IsNullOrEmpty(PlayerData.instance.db_User_id))
        {
        	// Escaping and then turning %20 into + gives form-style spaces, so ab cd becomes
        	// ab+cd; missing values go into the query as empty strings.
        	uid = System.Uri.EscapeDataString(PlayerData.instance.db_User_id).Replace("%20", "+");
        }

		string username = string.Empty;
		if(!string.IsNullOrEmpty(PlayerData.instance.db_Username))
		{
			username = System.Uri.EscapeDataString(PlayerData.instance.db_Username).Replace("%20", "+");
		}
		
		// The tick count makes each URL unique, and both language variants carry the same user
		// parameters.
		Constants.OpenURL("http://support.example/cms/contact/?page=contact&lang=en&userid="+username+"&dbuid="+uid+"&nocache="+System.DateTime.Now.Ticks.ToString(),"http://support.example/cms/contact/?page=contact&lang=ja&userid="+username+"&dbuid="+uid+"&nocache="+System.DateTime.Now.Ticks.ToString());
    }


	public void EnterPromoCodeButtonTap(object sender){
		AudioManager.OneShot("GUIButtonPress");
        string uid = string.Empty;
        if (!string.IsNullOrEmpty(PlayerData.instance.db_User_id))
        {
        	uid = System.Uri.EscapeDataString(PlayerData.instance.db_User_id).Replace("%20", "+");
        }

		string username = string.Empty;
		if(!string.IsNullOrEmpty(PlayerData.instance.db_Username))
		{
			username = System.Uri.EscapeDataString(PlayerData.instance.db_Username).Replace("%20", "+");
		}
		
		Constants.OpenURL(Constants.URLPromoCodeEntry_EN+"&userid="+username+"&dbuid="+uid+"&nocache="+System.DateTime.Now.Ticks.ToString(),Constants.URLPromoCodeEntry_JA+"&userid="+username+"&dbuid="+uid+"&nocache="+System.DateTime.Now.Ticks.ToString());
		
		// Runs one second after the page is opened, not after any code is entered on it.
		Invoke("DelayedSync", 1.0f);
		
	}
	
	/// <summary>
	/// Matches the promo manager's sync, except that the token path also tries the login bonus
	/// after refreshing MyPage.
	/// </summary>
	private void DelayedSync(){
		if(string.IsNullOrEmpty(PlayerData.instance.db_Token)){
			PlayerData.instance.equipment.ForceInventoryToSync();
			Game.instance.needSync = true;
			Game.instance.DoSync();
		}
		else{
			SyncManager.instance.SyncAdminCommands(delegate(bool obj) {
				MyPageManager mpm = (MyPageManager)GameObject.FindObjectOfType(typeof(MyPageManager));
				if(mpm != null){
					PlayerData.instance.CalculateEquipStats();
					mpm.DisplayInfo();
					mpm.UpdateGiftBadge();
					mpm.TryStartLoginBonus();
				}
			});
		}
	}
    
    public void ExportUserData()
    {
        _popup = "transfer_email";
    }
    
	public void FacebookTest(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		// When already authorized, Ok (index 1) in the confirm dialog logs out and Cancel does
		// nothing; otherwise the tap starts a login.
		if(SNSFacebookFeature.instance.IsAppAuthorized()){
			StartCoroutine(genericDialog.DoDialog(
				0,
				Language.Get("RemoveFacebookInfoDlgTitle", "MyPageUI"),
				Language.Get("RemoveFacebookInfoDlgMsg", "MyPageUI"),
				new string[]{Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings")},
				delegate(int obj){
					if(obj == 1) {
						SNSFacebookFeature.instance.LogoutOfFacebook();
					}
				})
			);
		}
		else{
			SNSFacebookFeature.instance.LoginToFacebook();
		}
	}

	public void TwitterTest(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		// Same flow as FacebookTest, for Twitter.
		if(SNSTwitterFeature.instance.IsAppAuthorized()){
			StartCoroutine(genericDialog.DoDialog(
				0,
				Language.Get("RemoveTwitterInfoDlgTitle", "MyPageUI"),
				Language.Get("RemoveTwitterInfoDlgMsg", "MyPageUI"),
				new string[]{Language.Get("Cancel", "CommonStrings"), Language.Get("Ok", "CommonStrings")},
				delegate(int obj){
					if(obj == 1) {
						SNSTwitterFeature.instance.LogoutOfTwitter();
					}
				})
			);
		}
		else{
			SNSTwitterFeature.instance.LoginToTwitter();
		}
	}
	
}
