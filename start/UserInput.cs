using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace GameStart
{
	/// <summary>The touch screen's part: one line of input acts as one touch on the open scene.</summary>
	public static class UserInput
	{
		/// <summary>Runs one command line; false for quit.</summary>
		public static bool Run (string line, ref int framesToRun)
		{
			string[] words = line.Trim ().Split (' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			string rest = words.Length > 1 ? words[1] : string.Empty;
			// A finger can't touch twice in one frame: at least a frame runs after each line.
			framesToRun = Math.Max (framesToRun, 1);
			switch (words[0]) {
			case "press":
				Report ("press " + rest, Press (rest));
				return true;
			case "type":
				string[] field = rest.Split (' ', 2);
				Report ("type " + field[0], EZGUIInput.Type (field[0], field.Length > 1 ? field[1] : string.Empty));
				return true;
			case "hold":
				string[] drag = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				float dx = 0, dy = 0;
				bool parsed = drag.Length == 3 && float.TryParse (drag[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
					&& float.TryParse (drag[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy);
				Report ("hold " + rest, parsed && EZGUIInput.Hold (drag[0], new Vector2 (dx, dy)));
				return true;
			case "release":
				Report ("release " + rest, EZGUIInput.Release (rest));
				return true;
			case "alert":
				EtceteraAndroid.PressAlertButton (rest);
				return true;
			case "frames":
				framesToRun = int.Parse (rest, CultureInfo.InvariantCulture);
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine ("input: unknown command " + words[0]);
				return true;
			}
		}

		static void Report (string what, bool done)
		{
			Console.WriteLine ("input: " + what + (done ? "" : " (nothing to press)"));
		}

		/// <summary>
		/// Taps the button object of that name. Scenes are not written, so a button the scene would have
		/// held is made on demand: the first scene script with a method of that name that a button's
		/// message can call (no parameter, or one for the sender; public or not: the message reaches both)
		/// gets a button that sends it, as EZ GUI's methodToInvoke does, and that button is tapped. "NAME
		/// VALUE" is a button that calls the script's one-parameter method NAME with VALUE (a bet step); a
		/// label the last GUI pass drew as a button is pressed in the next pass.
		/// </summary>
		public static bool Press (string name)
		{
			if (EZGUIInput.Press (name))
				return true;
			string[] call = name.Split (' ', 2);
			foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour> ()) {
				if (script.GetType ().Assembly == typeof(GameObject).Assembly || !script.gameObject.activeInHierarchy)
					continue;
				foreach (MethodInfo method in script.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					ParameterInfo[] parameters = method.GetParameters ();
					if (method.Name == name && (parameters.Length == 0 || parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom (typeof(UIButton)))) {
						var go = new GameObject (name);
						go.transform.parent = script.transform;
						var button = go.AddComponent<UIButton> ();
						button.scriptWithMethodToInvoke = script;
						button.methodToInvoke = name;
						return EZGUIInput.Press (name);
					}
					if (call.Length == 2 && method.Name == call[0] && parameters.Length == 1 && parameters[0].ParameterType.IsPrimitive) {
						script.SendMessage (call[0], Convert.ChangeType (call[1], parameters[0].ParameterType, CultureInfo.InvariantCulture));
						return true;
					}
				}
			}
			return GUI.Press (name);
		}
	}
}
