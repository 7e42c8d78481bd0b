// Stand-in for the Unity engine's GameObject (UnityEngine), written for this project: name, tag, layer,
// active state (activeSelf / activeInHierarchy, with Awake/OnEnable/OnDisable on change), its Transform and
// components, AddComponent / GetComponent(s) / ...InChildren / ...InParent, Find by name or tag, and
// SendMessage / BroadcastMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		Transform m_transform;
		bool m_activeSelf = true;
		string m_tag = "Untagged";
		int m_layer;

		internal bool dontDestroyOnLoad;
		internal bool isTemplate;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isTemplate = EngineLoop.creatingTemplate > 0;
			m_transform = new Transform();
			m_transform.Attach(this);
			components.Add(m_transform);
			if (!isTemplate) EngineLoop.RegisterObject(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_tag; }
			// Any string is taken as the tag here, and null becomes "Untagged"; Unity throws when
			// the tag is not defined in its tag list.
			set { m_tag = value ?? "Untagged"; }
		}

		public int layer
		{
			get { return m_layer; }
			set
			{
				if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				m_layer = value;
			}
		}

		public bool isStatic { get; set; }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf) return false;
				Transform p = m_transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			EngineLoop.RefreshActivation(this, true);
		}

		internal void SetActiveSilently(bool value) { m_activeSelf = value; }

		// ---- components ----

		internal List<Component> GetComponentsRaw() { return new List<Component>(components); }

		internal void ReplaceTransform(Transform replacement)
		{
			Transform old = m_transform;
			replacement.Attach(this);
			replacement.TakeOver(old);
			components[components.IndexOf(old)] = replacement;
			m_transform = replacement;
		}

		internal void RemoveComponent(Component c) { components.Remove(c); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + (componentType == null ? "null" : componentType.FullName));
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
				{
					ReplaceTransform(new RectTransform());
					return m_transform;
				}
				return m_transform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			return AddComponentRaw(componentType);
		}

		// Adds without the RequireComponent rule (Instantiate copies the component list as it is).
		internal Component AddComponentRaw(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			if (!isTemplate) EngineLoop.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			return AddComponent(EngineLoop.FindType(className, typeof(Component)));
		}

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		// The arrays of GetComponents(Type) and GetComponentsInChildren(Type) have the asked element type,
		// so "as T[]" works on them as in Unity.
		static Component[] TypedArray(Type type, List<Component> found)
		{
			Component[] result = typeof(Component).IsAssignableFrom(type) ? (Component[])Array.CreateInstance(type, found.Count) : new Component[found.Count];
			found.CopyTo(result);
			return result;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			return TypedArray(type, found);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed) found.Add(t);
			return found.ToArray();
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		// Depth first, this object first; inactive objects only when includeInactive.
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			for (int i = 0; i < m_transform.childCount; i++)
			{
				Component c = m_transform.GetChild(i).gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c is T t ? t : default(T);
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return TypedArray(type, found);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
			return result;
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			for (int i = 0; i < m_transform.childCount; i++)
				m_transform.GetChild(i).gameObject.CollectInChildren(type, includeInactive, found);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c is T t ? t : default(T);
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components)
					if (c is T x && !c.destroyed) found.Add(x);
			}
			return found.ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// ---- find ----

		// An active object by name, or by path "a/b/c" (a leading "/" means a root object).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (rootOnly && go.transform.parent != null) continue;
				if (slash < 0) return go;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that was never defined simply finds nothing here and gives null, unlike Unity,
		/// which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.LiveObjects())
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = EngineLoop.DeliverMessage(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = EngineLoop.DeliverMessage(this, methodName, parameter);
			for (int i = 0; i < m_transform.childCount; i++)
				received |= m_transform.GetChild(i).gameObject.Broadcast(methodName, parameter);
			return received;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
