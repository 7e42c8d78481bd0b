// Stand-in for the Unity engine's Object base class (UnityEngine), written for this project: names, ids,
// == / != / bool that treat a destroyed object as null, Instantiate (a copy of the object, its children and
// its components' serialized field values), Destroy at the end of the frame, DestroyImmediate,
// DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;

		int instanceId;
		string m_name = "";
		internal bool destroyed;
		internal bool destroying;

		public Object()
		{
			instanceId = nextInstanceId++;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (!ReferenceEquals(other, null) && ReferenceEquals(o, null)) return false;
			return this == o;
		}

		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, true, position, rotation);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		// Destroyed at the end of the current frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			// The allowDestroyingAssets argument is ignored, and every object goes straight to
			// EngineLoop.DestroyNow. Unity refuses to destroy an asset unless that flag is true.
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component c) go = c.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindLiveObjects(type))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// The array's element type is the asked type, so "as T[]" works on it as in Unity.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>(EngineLoop.FindLiveObjects(type));
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in EngineLoop.FindLiveObjects(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}

		// Copy of an Object that is not a GameObject or Component (materials, textures, scriptable objects...).
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = nextInstanceId++;
			copy.destroyed = false;
			copy.destroying = false;
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	// Copies game objects the way Unity's Instantiate does: the hierarchy, the transforms, and each component's
	// serialized fields (public or [SerializeField], of serializable types), with references to objects inside
	// the copied hierarchy pointed at their copies. Awake/OnEnable run once the whole copy is built.
	static class Cloner
	{
		public static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null) sourceGo = sourceComponent.gameObject;
			if (sourceGo == null)
				return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			EngineLoop.suspendActivation++;
			try
			{
				copy = CopyHierarchy(sourceGo, map);
				copy.name = sourceGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				{
					if (pair.Key is Component src && !(src is Transform))
					{
						if (IsEngineType(src.GetType())) ((Component)pair.Value).CopyEngineState(src, map);
						else CopyFields(src, (Component)pair.Value, map);
					}
				}
				Transform t = copy.transform;
				if (placed)
				{
					t.position = position;
					t.rotation = rotation;
				}
			}
			finally
			{
				EngineLoop.suspendActivation--;
			}
			EngineLoop.RefreshActivation(copy, true);
			if (sourceComponent != null)
			{
				Object mapped;
				return map.TryGetValue(sourceComponent, out mapped) ? mapped : null;
			}
			return copy;
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
		}

		// Copy of an engine component's state: every field below Component / Behaviour / MonoBehaviour except
		// [NonSerialized] run-time ones; object references inside the copied hierarchy point at their copies,
		// arrays are copied, lists and dictionaries held in readonly fields get the source's entries.
		internal static void CopyEngineFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsLiteral) continue;
					object v = f.GetValue(src);
					if (f.IsInitOnly)
					{
						object d = f.GetValue(dst);
						if (v is IDictionary sd && d is IDictionary dd)
						{
							dd.Clear();
							foreach (DictionaryEntry e in sd) dd[e.Key] = Remap(e.Value, map);
						}
						else if (v is IList sl && d is IList dl && !(d is Array))
						{
							dl.Clear();
							foreach (object e in sl) dl.Add(Remap(e, map));
						}
						continue;
					}
					if (v is Array arr)
					{
						Array na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
						v = na;
					}
					f.SetValue(dst, Remap(v, map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object mapped;
			if (v is Object o && map.TryGetValue(o, out mapped)) return mapped;
			return v;
		}

		static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			dst.SetActiveSilently(src.activeSelf);
			Transform st = src.transform;
			if (st is RectTransform srt)
			{
				RectTransform drt = (RectTransform)dst.AddComponent(typeof(RectTransform));
				drt.CopyRectFrom(srt);
			}
			Transform dt = dst.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.GetComponentsRaw())
			{
				if (c is Transform) continue;
				Component nc = dst.AddComponentRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
				map[c] = nc;
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CopyHierarchy(st.GetChild(i).gameObject, map);
				child.transform.SetParent(dt, false);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerializedField(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			}
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return t.IsSerializable && t != typeof(object) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null in the copy. Unity's serializer has no null for arrays,
			// lists or fields of a serializable class type, so in Unity the copy would hold an
			// empty array or list, or a new default instance.
			if (value == null) return null;
			if (value is Object uo)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (depth > 7) return null;
			if (value is Array arr)
			{
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in src) nl.Add(CopyValue(item, map, depth + 1));
				return nl;
			}
			if (t.IsValueType) return value;
			object copy;
			try
			{
				copy = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				copy = RuntimeHelpers.GetUninitializedObject(t);
			}
			CopyFields(value, copy, map, depth);
			return copy;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerializedField(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
				}
			}
		}
	}
}
