/*
 * Static runtime helpers: reflective delegate creation, reading embedded assembly resources, Unity
 * time and logging, and fixed version and notice strings. Tree.ReflectForwards uses ReflectForward
 * to bind methods on a target object by name.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Behave.Runtime
{
	public class Resources
	{
		static Texture2D s_Logo;

		/// <summary>
		/// Indirectly forwards a method contained in the given target, taking a given number of input parameters and returning a given value.
		/// </summary>
		public static Delegate ReflectForward (object target, string name, Type delegateType, Type[] parameters = null, Type returnType = null)
		{
			// A null target or an empty name yields null, so callers skip that binding.
			if (target == null || string.IsNullOrEmpty (name))
				return null;

			// The defaults are no parameters and a void return; for example, ReflectForward(t,
			// "Reset", d) matches only a public parameterless void Reset.
			parameters = parameters ?? (new Type[] { });
			returnType = returnType ?? typeof(void);
        
			var method = target.GetType ().GetMethod (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, parameters, null as ParameterModifier[]);

			// The return type must match exactly; a mismatch gives null rather than an exception.
			if (method == null || method.ReturnType != returnType)
				return null;

			return Delegate.CreateDelegate (delegateType, target, method);
		}

		public static Stream GetResourceStream (string resourceName,
		                                       Assembly assembly)
		{
			// A null assembly means the assembly that contains this class.
			if (assembly == null)
				assembly = Assembly.GetExecutingAssembly ();
			return assembly.GetManifestResourceStream (resourceName);
		}

		public static byte[] GetByteResource (string resourceName, Assembly assembly)
		{
			var stream = GetResourceStream (resourceName, assembly);

			if (stream == null)
				throw new ArgumentException ("Invalid resource name: " + resourceName);

			// The buffer is sized to the whole stream, so the stream must report its Length.
			var bytes = new byte[stream.Length];

			stream.Read (bytes, 0, (int)stream.Length);
			stream.Close ();

			return bytes;
		}

		public static float Time {
			get { return UnityEngine.Time.time; }
		}

		public static void Log (string message, params object[] objects)
		{
			// Formats only when arguments are given, so a message with braces and no arguments is
			// logged unchanged.
			if (objects.Length > 0)
				message = string.Format (message, objects);

			Debug.Log (message);
		}

		public static void LogError (string message, params object[] objects)
		{
			if (objects.Length > 0)
				message = string.Format (message, objects);

			Debug.LogError (message);
		}

		public static string Version {
			get { return "2.5.4 (7765e94)"; }
		}

		public static string Copyright {
			get { return "Copyright (C) Jane Roe - PriroVex 2015"; }
		}
	}
}
