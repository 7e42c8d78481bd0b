// Stand-in for a user's touches on EZ GUI controls (global namespace), written for this project and not EZ GUI
// API: the way the start program and the tests act as the user. Press taps the control on an active object of
// that name; Type enters text into the text field on an active object of that name (its methodToInvoke is
// sent, as when the entry is committed); Hold puts a finger on the control of an
// active object of that name and drags it by an offset in screen pixels, and the finger stays there (the control
// gets PRESS and DRAG, then NO_CHANGE every frame, as a held touch does) until Release lifts it (RELEASE).
using System.Collections.Generic;
using UnityEngine;

public static class EZGUIInput
{
	// Taps the first control (or scroll list) on an active object named objectName that takes the tap; false
	// when there is none (no such object, or its control is disabled or hidden, or input is blocked).
	public static bool Press(string objectName)
	{
		AutoSpriteControlBase control = Control<AutoSpriteControlBase>(objectName);
		if (control != null)
		{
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
		UITextField field = Control<UITextField>(objectName);
		if (field == null)
			return false;
		field.TypeText(text);
		return true;
	}

	static readonly Vector3 FingerDown = new Vector3(100f, 100f, 0f);

	// Puts a finger down on the control and drags it by offset; false when there is no such control.
	public static bool Hold(string objectName, Vector2 offset)
	{
		AutoSpriteControlBase control = Control<AutoSpriteControlBase>(objectName);
		if (control == null)
			return false;
		Release(objectName);
		Send(control, POINTER_INFO.INPUT_EVENT.PRESS, FingerDown, true);
		Send(control, POINTER_INFO.INPUT_EVENT.DRAG, FingerDown, true);
		Vector3 at = FingerDown + new Vector3(offset.x, offset.y, 0f);
		Send(control, POINTER_INFO.INPUT_EVENT.DRAG, at, true);
		HeldFingers.Get().held[control] = at;
		return true;
	}

	// The first control of type T on an active object named objectName that takes input; null when none.
	static T Control<T>(string objectName) where T : AutoSpriteControlBase
	{
		foreach (T control in Object.FindObjectsOfType<T>())
			if (control.gameObject.name == objectName && control.TakesInput())
				return control;
		return null;
	}

	// Lifts the finger held on the control of that name; false when none is held there.
	public static bool Release(string objectName)
	{
		HeldFingers fingers = HeldFingers.Get();
		foreach (KeyValuePair<AutoSpriteControlBase, Vector3> finger in new List<KeyValuePair<AutoSpriteControlBase, Vector3>>(fingers.held))
		{
			if (finger.Key == null || finger.Key.gameObject.name != objectName)
				continue;
			fingers.held.Remove(finger.Key);
			Send(finger.Key, POINTER_INFO.INPUT_EVENT.RELEASE, finger.Value, false);
			return true;
		}
		return false;
	}

	static void Send(AutoSpriteControlBase control, POINTER_INFO.INPUT_EVENT evt, Vector3 at, bool active)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.id = 1;
		ptr.targetObj = control;
		ptr.evt = evt;
		ptr.devicePos = at;
		ptr.active = active;
		control.OnInput(ref ptr);
	}

	// The held fingers: each frame a held finger sends NO_CHANGE where it is.
	sealed class HeldFingers : MonoBehaviour
	{
		static HeldFingers current;
		internal readonly Dictionary<AutoSpriteControlBase, Vector3> held = new Dictionary<AutoSpriteControlBase, Vector3>();

		internal static HeldFingers Get()
		{
			if (current == null)
				current = new GameObject("EZGUIInput fingers").AddComponent<HeldFingers>();
			return current;
		}

		void Update()
		{
			foreach (KeyValuePair<AutoSpriteControlBase, Vector3> finger in new List<KeyValuePair<AutoSpriteControlBase, Vector3>>(held))
			{
				if (finger.Key == null)
					held.Remove(finger.Key);
				else
					Send(finger.Key, POINTER_INFO.INPUT_EVENT.NO_CHANGE, finger.Value, true);
			}
		}
	}
}
