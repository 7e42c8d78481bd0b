using UnityEngine;

/// <summary>
/// Loads the next scene. The fade/loading screen is presentation only: the fade-out counts as
/// finished at once and the level is loaded straight away.
/// </summary>
public static class LevelLoader
{
	public static void LoadLevel(string level)
	{
		LoadLevel(level, false);
	}

	/// <summary>
	/// withFade asks for the fade/loading screen (Title to MyPage, character creation, stages);
	/// false switches directly (DokiDoki and MyPage).
	/// </summary>
	public static void LoadLevel(string level, bool withFade)
	{
		Debug.Log("LevelLoader: loading level " + level + (withFade ? " (with fade)" : string.Empty));
		Application.LoadLevel(level);
	}

	/// <summary>
	/// With true, the logo mark is shown once the fade-out has finished and stays up across the load
	/// until the stage removes it (ShowLogoMark.Remove). Without a fade it is shown at once.
	/// </summary>
	public static void SetMarkIfFadeOutFinished(bool showMark)
	{
		if (showMark)
		{
			ShowLogoMark.Create();
		}
	}
}
