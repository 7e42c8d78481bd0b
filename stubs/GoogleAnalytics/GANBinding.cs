// Stand-in for the Google Analytics native Android binding GANBinding (global namespace), written for this
// project: nothing is sent or stored anywhere; each call is only written to the log.
using UnityEngine;

public static class GANBinding
{
	public static void InitializeGAN(string trackingId, string appTitle, int dispatchSeconds)
	{
		Debug.Log("GANBinding.InitializeGAN " + trackingId + " \"" + appTitle + "\" every " + dispatchSeconds + " s (stand-in: nothing is sent)");
	}

	public static void TrackEvent(string category, string action, string label)
	{
		Debug.Log("GANBinding.TrackEvent " + category + " / " + action + " / " + label);
	}

	public static void TrackEvent(string category, string action, string label, int value)
	{
		Debug.Log("GANBinding.TrackEvent " + category + " / " + action + " / " + label + " / " + value);
	}
}
