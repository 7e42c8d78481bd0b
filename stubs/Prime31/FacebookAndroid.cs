// Stand-in for the Prime31 Facebook Android plug-in (FacebookAndroid, FacebookManager,
// FacebookSessionLoginBehavior; global namespace), written for this project. There is no Facebook here: the calls
// are logged, no session ever opens (isSessionValid is false), and the manager's events, which the game
// subscribes to, are never raised.
using System.Collections.Generic;
using UnityEngine;

public enum FacebookSessionLoginBehavior
{
	SuppressSSO
}

public static class FacebookAndroid
{
	public static void init(bool printDebugLogs)
	{
		Debug.Log("FacebookAndroid.init (stand-in: no Facebook, calls are only logged)");
	}

	public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
	{
		Debug.Log("FacebookAndroid.setSessionLoginBehavior " + loginBehavior);
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void loginWithPublishPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid.loginWithPublishPermissions " + string.Join(",", permissions) + ": no login (stand-in)");
	}

	public static void showFacebookShareDialog(Dictionary<string, object> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, object> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("FacebookAndroid.showFacebookShareDialog " + string.Join(", ", pairs));
	}

	public static void logout()
	{
		Debug.Log("FacebookAndroid.logout");
	}
}

public static class FacebookManager
{
	public static event System.Action preLoginSucceededEvent;
	public static event System.Action<bool> facebookComposerCompletedEvent;
}
