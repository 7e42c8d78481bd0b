// Stand-in for the Prime31 Etcetera Android plug-in (EtceteraAndroid and EtceteraAndroidManager, global
// namespace), written for this project: native alert dialogs and the in-app web view. There is no screen, so
// showAlert records the alert (title, message, button labels) as open and logs it, and showWebView logs the URL
// it would show. PressAlertButton (not a plug-in call; for the start program and tests) presses a button of an
// open alert: the alert closes and, on a later frame (EngineLoop.Post), alertButtonClickedEvent reports the
// button's label, as the plug-in does when the user taps it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	public sealed class Alert
	{
		public readonly string title;
		public readonly string message;
		public readonly string[] buttons;

		internal Alert(string title, string message, string[] buttons)
		{
			this.title = title;
			this.message = message;
			this.buttons = buttons;
		}

		public override string ToString()
		{
			return "\"" + title + "\": \"" + message + "\" [" + string.Join("] [", buttons) + "]";
		}
	}

	static readonly List<Alert> alerts = new List<Alert>();

	// The alerts shown and not yet answered, oldest first.
	public static IList<Alert> openAlerts
	{
		get { return alerts.AsReadOnly(); }
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		Open(new Alert(title, message, new string[] { positiveButton }));
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Open(new Alert(title, message, new string[] { positiveButton, negativeButton }));
	}

	public static void showWebView(string url)
	{
		Debug.Log("EtceteraAndroid web view: " + url);
	}

	// Presses the button with this label on the oldest open alert that has one.
	public static void PressAlertButton(string label)
	{
		Alert alert = alerts.Find(a => Array.IndexOf(a.buttons, label) >= 0);
		if (alert == null)
			throw new InvalidOperationException("No open alert has a button \"" + label + "\"; open: " + alerts.Count);
		alerts.Remove(alert);
		Debug.Log("EtceteraAndroid alert button pressed: " + label);
		EngineLoop.Post(() => EtceteraAndroidManager.RaiseAlertButtonClicked(label));
	}

	static void Open(Alert alert)
	{
		alerts.Add(alert);
		Debug.Log("EtceteraAndroid alert: " + alert);
	}
}

public static class EtceteraAndroidManager
{
	public static event System.Action<string> alertButtonClickedEvent;

	internal static void RaiseAlertButtonClicked(string label)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(label);
	}
}
