// Stand-in for the first few Unity engine (UnityEngine) members that the Behave folders use; the
// full engine stand-in replaces this file.
namespace UnityEngine
{
	public class Object { }
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T> () where T : ScriptableObject { return (T)System.Activator.CreateInstance (typeof(T), true); }
	}
	public class MonoBehaviour : Object { }
	public class Texture2D : Object { }
	[System.AttributeUsage (System.AttributeTargets.Field | System.AttributeTargets.Property)]
	public class HideInInspectorAttribute : System.Attribute { }
	[System.AttributeUsage (System.AttributeTargets.Field)]
	public class SerializeFieldAttribute : System.Attribute { }
	public static class Debug
	{
		public static void Log (object message) { System.Console.WriteLine (message); }
		public static void LogError (object message) { System.Console.Error.WriteLine (message); }
	}
	public static class Time { public static float time; }
}
