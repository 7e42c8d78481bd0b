using System;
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

		/// <summary>
		/// Controllers whose placeholders go more levels deep than MaxDepth (a window's own parts), keyed
		/// by type name.
		/// </summary>
		public static readonly Dictionary<string, int> ExtraDepth = new Dictionary<string, int> ();

		/// <summary>
		/// Fields that the scene wires to a prefab or asset, keyed "Type.field": its Resources path (an array
		/// field gets that one prefab).
		/// </summary>
		public static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string> ();

		/// <summary>
		/// Scene objects laid out as a prefab (a uGUI widget whose images the code measures, say), keyed
		/// "Type.field": the Resources path. The field gets a live copy of that prefab, placed under its owner.
		/// </summary>
		public static readonly Dictionary<string, string> SceneObjects = new Dictionary<string, string> ();

		/// <summary>
		/// Fields that the scene wires to a panel hidden until shown, keyed "Type.field": the components it holds
		/// (the scene's own controllers, built on it instead of on objects of their own, or the panel component a
		/// field of that type points at; none for a plain panel).
		/// </summary>
		public static readonly Dictionary<string, Type[]> Panels = new Dictionary<string, Type[]> ();

		/// <summary>Values that the scene sets on plain fields (numbers), keyed "Type.field".</summary>
		public static readonly Dictionary<string, object> Values = new Dictionary<string, object> ();

		// The controllers of the scene being built: a field of one of their types (a list cell's link back to
		// the screen, say) refers to the scene's own controller, not to a second placeholder one.
		static readonly List<Component> s_Controllers = new List<Component> ();
		static Type[] s_ControllerTypes = Type.EmptyTypes;

		public static System.Action Controllers (params Type[] controllers)
		{
			return () => {
				s_Controllers.Clear ();
				s_ControllerTypes = controllers;
				foreach (Type type in controllers)
					if (!s_Controllers.Exists (c => c.GetType () == type))
						Add (type);
				s_ControllerTypes = Type.EmptyTypes;
			};
		}

		public static Component Add (Type type)
		{
			return Add (type, type.Name, true);
		}

		static Component Add (Type type, string name, bool active)
		{
			var go = new GameObject (name);
			go.SetActive (false);
			Component component = AddTo (go, type);
			go.SetActive (active);
			return component;
		}

		static Component AddTo (GameObject go, Type type)
		{
			Component component = go.AddComponent (type);
			s_Controllers.Add (component);
			Wire (component, go.transform, -ExtraDepth.GetValueOrDefault (type.Name));
			return component;
		}

		static object Panel (Type[] controllers, Type fieldType, string name, Transform parent)
		{
			var go = new GameObject (name);
			go.SetActive (false);
			go.transform.parent = parent;
			foreach (Type type in controllers)
				AddTo (go, type);
			return fieldType == typeof(GameObject) ? go : go.GetComponent (fieldType);
		}

		/// <summary>
		/// A stage level: its StageManager, and one Stage object, named after the stage, for each stage
		/// the catalogue places in that level. What a level holds beyond that (spawns, triggers, missions)
		/// is scene content, which is not written: a test may build some as content, called with the level's
		/// stages (inactive, as the scene holds them) before the StageManager wakes.
		/// </summary>
		public static System.Action Level (string levelName, Action<Stage[]> content = null)
		{
			return () => {
				// The level's common cameras (the view before the player spawns, the hunters' release), found
				// by tag: StageManager hands them to each stage that has none of its own.
				s_Controllers.Clear ();
				TaggedCamera ("StagePreSpawnCamera");
				TaggedCamera ("StageStartHunterCamera");
				var stages = new List<Stage> ();
				foreach (StageData data in StagesDatabase.Instance.Stages)
					if (data.unityLevelName == levelName) {
						var stage = (Stage)Add (typeof(Stage), data.stageObjectName, false);
						stage.stageStartPreSpawnCamera = stage.stageStartHunterCutsceneCamera = null;
						stages.Add (stage);
					}
				content?.Invoke (stages.ToArray ());
				var manager = new GameObject (typeof(StageManager).Name);
				manager.SetActive (false);
				var stageManager = manager.AddComponent<StageManager> ();
				stageManager.stageGameObjects = stages.ToArray ();
				Wire (stageManager, manager.transform, 0);
				manager.SetActive (true);
			};
		}

		static void TaggedCamera (string tag)
		{
			var go = new GameObject (tag, typeof(Camera));
			go.tag = tag;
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
					// An object reference hidden from the inspector is the scripts' own to set, not the scene's.
					if (field.IsDefined (typeof(HideInInspector), true) && typeof(UnityEngine.Object).IsAssignableFrom (field.FieldType))
						continue;
					string key = t.Name + "." + field.Name;
					object value = field.GetValue (target);
					if (Values.TryGetValue (key, out object set)) {
						field.SetValue (target, set);
						continue;
					}
					if (value is UnityEngine.Object obj ? obj != null : value != null)
						continue;
					object filled = Panels.TryGetValue (key, out Type[] parts)
						? Panel (parts, field.FieldType, field.Name, parent)
						: Prefabs.TryGetValue (key, out string prefab)
						? (field.FieldType.IsArray ? PrefabArray (prefab, field.FieldType.GetElementType ()) : Resources.Load (prefab, field.FieldType))
						: SceneObjects.TryGetValue (key, out string laidOut)
						? SceneObject (laidOut, field.FieldType, parent)
						: field.FieldType.IsArray && ArraySizes.TryGetValue (key, out int size)
						? FilledArray (field.FieldType.GetElementType (), field.Name, size, parent, depth)
						: Placeholder (field.FieldType, field.Name, parent, depth);
					if (filled != null)
						field.SetValue (target, filled);
				}
			}
		}

		static object SceneObject (string prefab, Type type, Transform parent)
		{
			var go = (GameObject)UnityEngine.Object.Instantiate (Resources.Load (prefab, typeof(GameObject)));
			go.transform.parent = parent;
			return type == typeof(GameObject) ? go : go.GetComponent (type);
		}

		static Array PrefabArray (string prefab, Type element)
		{
			Array array = Array.CreateInstance (element, 1);
			array.SetValue (Resources.Load (prefab, element), 0);
			return array;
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
				if (Array.IndexOf (s_ControllerTypes, type) >= 0)
					return s_Controllers.Find (c => c.GetType () == type);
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
