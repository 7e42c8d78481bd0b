// Stand-in for the Unity engine's immediate-mode GUI and input (UnityEngine), written for this project: GUI,
// GUILayout, GUIStyle, GUIUtility, Event, Input and Handheld. Nothing is drawn and there is no pointer: axes
// are 0, no mouse button goes down. The frame loop runs one OnGUI pass a frame; a button label that the last
// pass drew can be pressed (Press), and its button answers true in the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public class GUIStyle
	{
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static int depth { get; set; }
		internal static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		static HashSet<string> drawn = new HashSet<string>();
		static HashSet<string> drawing = new HashSet<string>();
		static string pressing;

		public static bool Button(Rect position, string text) { return Clicked(text); }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }

		// API of this project, not Unity's: the start's and the tests' press of a GUI button by its label.
		public static bool Press(string label)
		{
			if (!drawn.Contains(label)) return false;
			pressing = label;
			return true;
		}

		internal static bool Clicked(string text)
		{
			drawing.Add(text);
			if (text != pressing) return false;
			pressing = null;
			return true;
		}

		internal static void BeginPass() { drawing.Clear(); }

		internal static void EndPass()
		{
			(drawn, drawing) = (drawing, drawn);
			pressing = null;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
		internal readonly string kind;
		internal readonly object value;
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static void Space(float pixels) { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
	}

	public static class GUIUtility
	{
		// Turns GUI.matrix by angle degrees around pivotPoint (screen pixels).
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Matrix4x4 to = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0f), Quaternion.identity, Vector3.one);
			Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, angle), Vector3.one);
			Matrix4x4 back = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0f), Quaternion.identity, Vector3.one);
			GUI.matrix = to * rot * back * GUI.matrix;
		}
	}

	public enum EventType
	{
		Repaint = 7,
		Layout = 8
	}

	public sealed class Event
	{
		public EventType type { get; private set; } = EventType.Layout;

		// The event being processed: the one OnGUI pass a frame counts as a layout event.
		public static Event current { get { return new Event(); } }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetMouseButtonDown(int button) { return false; }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}
}
