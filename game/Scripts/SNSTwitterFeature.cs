/*
 * Wraps the Android Twitter plugin as a lazily created persistent singleton for login, logout and
 * status posts, showing a localized alert after each post. When logged in, PostMessage posts
 * directly. Otherwise it stores the text and opens the login dialog, and
 * TwitterManager_loginSucceededEvent posts any stored non-empty text.
 */
using UnityEngine;

public class SNSTwitterFeature: MonoBehaviour {
	static SNSTwitterFeature _singleton;

	public static SNSTwitterFeature instance {
		get {
			if (_singleton == null) {
				TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
				GameObject newSNSTwFeature = new GameObject("SNSTwitterFeature");
				_singleton = newSNSTwFeature.AddComponent<SNSTwitterFeature>();
				DontDestroyOnLoad(_singleton);
			}
			return _singleton;
		}
	}
	
	void Start(){

	}
	

	private string _currentMessage;
	
	void TwitterManager_loginSucceededEvent (string obj)
	{
		// Text emptied by LoginToTwitter makes this return without posting.
		if(string.IsNullOrEmpty(_currentMessage)){
			return;
		}
		
		TwitterAndroid.postStatusUpdate(_currentMessage);
		EtceteraAndroid.showAlert("Twitter",Language.Get("TweetSuccess", "CommonStrings"), "OK");
	}

	public void LoginToTwitter(){
		_currentMessage = string.Empty;
		TwitterAndroid.showLoginDialog();
	}
	
	public void LogoutOfTwitter(){
		TwitterAndroid.logout();
	}
	
	public bool IsAppAuthorized(){
		return TwitterAndroid.isLoggedIn();
	}
	
	public void PostMessage(string message){
		if(!TwitterAndroid.isLoggedIn()){
			_currentMessage = message;
			TwitterAndroid.showLoginDialog();
			return;
		}
		
		TwitterAndroid.postStatusUpdate(message);
		EtceteraAndroid.showAlert("Twitter", Language.Get("TweetSuccess", "CommonStrings"),"OK");
	}
}
