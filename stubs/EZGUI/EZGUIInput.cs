// Stand-in for a user's touches on EZ GUI controls (global namespace), written for this project and not EZ GUI
// API: the way the start program and the tests act as the user. Press taps the control on an active object of
// that name; Type enters text into the text field on an active object of that name (its value-changed delegates
// run and its methodToInvoke is sent, as when the entry is committed).
using UnityEngine;

public static class EZGUIInput
{
	// Taps the first control (or scroll list) on an active object named objectName that takes the tap; false
	// when there is none (no such object, or its control is disabled or hidden, or input is blocked).
	public static bool Press(string objectName)
	{
		foreach (AutoSpriteControlBase control in Object.FindObjectsOfType<AutoSpriteControlBase>())
		{
			if (control.gameObject.name != objectName || !control.TakesInput())
				continue;
			control.SimulateTap();
			return true;
		}
		foreach (UIScrollList list in Object.FindObjectsOfType<UIScrollList>())
		{
			if (list.gameObject.name != objectName || !list.controlIsEnabled || UIManager.InputBlocked)
				continue;
			list.SimulateTap();
			return true;
		}
		return false;
	}

	// Sets the text of the first text field on an active object named objectName that takes input; false when
	// there is none.
	public static bool Type(string objectName, string text)
	{
		foreach (UITextField field in Object.FindObjectsOfType<UITextField>())
		{
			if (field.gameObject.name != objectName || !field.TakesInput())
				continue;
			field.TypeText(text);
			return true;
		}
		return false;
	}
}
