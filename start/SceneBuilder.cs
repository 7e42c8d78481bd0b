using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Builds a scene the way the engine would open it: each of the scene's controllers on an object of
	/// its own. Scenes themselves are not written: a serialized field that the scene would have wired (a
	/// component, a GameObject) gets a blank placeholder object holding that component, lists and arrays
	/// start empty and strings empty, as the engine's serializer leaves them, so that the screen opens.
	/// Arrays the scene fills are given by size in ArraySizes.
	/// </summary>
	public static class SceneBuilder
	{
		const int MaxDepth = 2;

		/// <summary>
		/// Arrays that the scene fills with a given number of objects, keyed "Type.field"; any other
		/// array starts empty.
		/// </summary>
		public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int> ();

		public static System.Action Controllers (params Type[] controllers)
		{
			return () => {
				foreach (Type type in controllers)
					Add (type);
			};
		}

		public static Component Add (Type type)
		{
			var go = new GameObject (type.Name);
			go.SetActive (false);
			Component component = go.AddComponent (type);
			Wire (component, go.transform, 0);
			go.SetActive (true);
			return component;
		}

		static bool IsSerialized (FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
				return false;
			return field.IsPublic || field.IsDefined (typeof(SerializeField), true);
		}

		/// <summary>Fills the unset serialized fields of a game script; engine and plug-in types are left as they are.</summary>
		static void Wire (object target, Transform parent, int depth)
		{
			if (target == null || target.GetType ().Assembly == typeof(GameObject).Assembly)
				return;
			for (Type t = target.GetType (); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized (field))
						continue;
					object value = field.GetValue (target);
					if (value is UnityEngine.Object obj ? obj != null : value != null)
						continue;
					object filled = field.FieldType.IsArray && ArraySizes.TryGetValue (t.Name + "." + field.Name, out int size)
						? FilledArray (field.FieldType.GetElementType (), field.Name, size, parent, depth)
						: Placeholder (field.FieldType, field.Name, parent, depth);
					if (filled != null)
						field.SetValue (target, filled);
				}
			}
		}

		static Array FilledArray (Type element, string name, int size, Transform parent, int depth)
		{
			Array array = Array.CreateInstance (element, size);
			for (int i = 0; i < size; i++)
				array.SetValue (Placeholder (element, name + i, parent, depth), i);
			return array;
		}

		static object Placeholder (Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray)
				return Array.CreateInstance (type.GetElementType (), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>))
				return Activator.CreateInstance (type);
			if (type == typeof(GameObject)) {
				// A scene object that a script holds by its GameObject is something shown: it has a renderer.
				var go = new GameObject (name, typeof(MeshRenderer));
				go.transform.parent = parent;
				return go;
			}
			if (typeof(Component).IsAssignableFrom (type)) {
				if (type.IsAbstract || depth >= MaxDepth)
					return null;
				var go = new GameObject (name);
				go.transform.parent = parent;
				if (type == typeof(Transform))
					return go.transform;
				Component component = go.GetComponent (type) ?? go.AddComponent (type);
				Wire (component, go.transform, depth + 1);
				return component;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom (type) || type.IsAbstract || type.IsInterface || type.IsValueType
			    || typeof(Delegate).IsAssignableFrom (type) || !type.IsDefined (typeof(SerializableAttribute), false)
			    || type.GetConstructor (Type.EmptyTypes) == null || depth >= MaxDepth)
				return null;
			object instance = Activator.CreateInstance (type);
			Wire (instance, parent, depth + 1);
			return instance;
		}
	}
}
