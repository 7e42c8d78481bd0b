/*
 * Wraps the Android Facebook plugin as a lazily created persistent singleton for login, logout and
 * sharing text through the share dialog. If PostMessage finds no valid session, it stores the text
 * and requests login with publish_actions. The pre-login success handler subscribed in Start then
 * opens the dialog with that text. LoginToFacebook clears the stored text, so a plain login opens
 * no dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class SNSFacebookFeature: MonoBehaviour {
	static SNSFacebookFeature _singleton;
	
	
	//Sets whether users are able to log in via the Facebook app, Facebook web, or both. 

	public static SNSFacebookFeature instance {
		get {
			// On first access the plugin is initialised and its login behaviour set to SuppressSSO
			// before the component exists.
			if (_singleton == null) {
				FacebookAndroid.init(true);
				FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SuppressSSO);
				GameObject newSNSFbFeature = new GameObject("SNSFacebookFeature");
				_singleton = newSNSFbFeature.AddComponent<SNSFacebookFeature>();
				DontDestroyOnLoad(_singleton);
			}
			return _singleton;
		}
	}
	
	void Start(){
		FacebookManager.preLoginSucceededEvent += FacebookManager_loginSucceededEvent;
		FacebookManager.facebookComposerCompletedEvent += FacebookManager_composeSucceededEvent;
	}
	
	
	void FacebookManager_composeSucceededEvent (bool obj)
	{
		// Only a completed share shows the localized success alert.
		if(obj){
			EtceteraAndroid.showAlert(Language.Get("Facebook", "CommonStrings"), Language.Get("FacebookShareSuccess", "CommonStrings"), "OK");
		}
	}
	
	
	private string _currentMessage;
	
	void FacebookManager_loginSucceededEvent ()
	{
		// With no stored message (null at start, or emptied by LoginToFacebook), a login opens no
		// dialog.
		if(string.IsNullOrEmpty(_currentMessage)){
			return;
		}
		
		Dictionary<string, object> _dialogParams = new Dictionary<string, object>(){
			{"description", _currentMessage}
		};
		
		FacebookAndroid.showFacebookShareDialog(_dialogParams); //If Facebook App is installed
	}
	
	public void LogoutOfFacebook(){
		FacebookAndroid.logout();
	}

	
	
	public void LoginToFacebook(){
		_currentMessage = string.Empty;
		FacebookAndroid.loginWithPublishPermissions(new string[]{"publish_actions"});
	}
	
	public bool IsAppAuthorized(){
		return FacebookAndroid.isSessionValid();
	}
	
	public void PostMessage(string message){
		// Without a valid session the text waits in _currentMessage until the login handler shares
		// it.
		if(!FacebookAndroid.isSessionValid()){
			_currentMessage = message;
			FacebookAndroid.loginWithPublishPermissions(new string[]{"publish_actions"});
			return;
		}
		
		Dictionary<string, object> _dialogParams = new Dictionary<string, object>(){
			{"description", message}
		};
		
		FacebookAndroid.showFacebookShareDialog(_dialogParams); //If Facebook App is installed
	}
}
