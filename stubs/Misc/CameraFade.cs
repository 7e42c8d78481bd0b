// Stand-in for the community CameraFade script (global namespace; static calls on one hidden component), written
// for this project: a full-screen colour overlay that fades in or out over real time (it also runs while the
// game is paused with timeScale 0). There is no screen, so the overlay is kept as state and not drawn.
// - StartAlphaFade(color, isFadeIn, duration[, delay]): fading in goes from the colour (as given) to clear,
//   fading out from clear to the colour; the fade starts after the delay.
// - StopFadeAnimation: holds the overlay where it is; fades set up while held wait until PlayFadeAnimation.
// - PlayFadeAnimation(duration): ends the hold and plays the last fade set up from its start over this duration.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	static CameraFade instance;

	Color overlay = new Color(0f, 0f, 0f, 0f);
	Color fadeFrom;
	Color fadeTo;
	float duration;
	float delay;
	float elapsed;
	bool fading;
	bool held;

	static CameraFade Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("CameraFade");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<CameraFade>();
			}
			return instance;
		}
	}

	public static void StartAlphaFade(Color color, bool isFadeIn, float fadeDuration, float fadeDelay = 0f)
	{
		CameraFade fade = Instance;
		Color clear = new Color(color.r, color.g, color.b, 0f);
		fade.fadeFrom = isFadeIn ? color : clear;
		fade.fadeTo = isFadeIn ? clear : color;
		fade.duration = fadeDuration;
		fade.delay = fadeDelay;
		fade.elapsed = 0f;
		fade.fading = true;
		fade.overlay = fade.fadeFrom;
	}

	public static void StopFadeAnimation()
	{
		Instance.held = true;
	}

	public static void PlayFadeAnimation(float fadeDuration)
	{
		CameraFade fade = Instance;
		fade.held = false;
		fade.duration = fadeDuration;
		fade.delay = 0f;
		fade.elapsed = 0f;
		fade.fading = true;
		fade.overlay = fade.fadeFrom;
	}

	void Update()
	{
		if (!fading || held)
			return;
		elapsed += Time.unscaledDeltaTime;
		if (elapsed < delay)
			return;
		float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		overlay = Color.Lerp(fadeFrom, fadeTo, t);
		if (t >= 1f)
			fading = false;
	}
}
