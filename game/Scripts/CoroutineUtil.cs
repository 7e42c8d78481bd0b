using UnityEngine;
using System.Collections;

/// <summary>
/// Coroutine helpers.
/// </summary>
public static class CoroutineUtil
{
	/// <summary>
	/// Waits the given seconds of real time, so it also ends while Time.timeScale is 0 (paused
	/// windows, cutscenes). Zero or less returns after one frame.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float endTime = Time.realtimeSinceStartup + seconds;
		do
		{
			yield return null;
		}
		while (Time.realtimeSinceStartup < endTime);
	}
}
