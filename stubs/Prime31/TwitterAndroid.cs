// Stand-in for the Prime31 Twitter Android plug-in's TwitterAndroid (global namespace), written for this project.
// There is no Twitter here: the calls are logged and nobody is ever logged in (isLoggedIn is false).
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid.init (stand-in: no Twitter, calls are only logged)");
	}

	public static bool isLoggedIn()
	{
		return false;
	}

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid.showLoginDialog: no login (stand-in)");
	}

	public static void postStatusUpdate(string status)
	{
		Debug.Log("TwitterAndroid.postStatusUpdate: " + status);
	}

	public static void logout()
	{
		Debug.Log("TwitterAndroid.logout");
	}
}
