// Stand-in for the Unity engine's player loop (UnityEngine), written for this project (not Unity API): it
// keeps the live objects and scripts, runs one frame per RunFrame call in Unity's order (Start, FixedUpdate,
// trigger messages, Update, Invoke timers, coroutines, LateUpdate, one OnGUI pass, end of frame, Destroy
// queue), loads scenes through builders that the start program registers, and logs script exceptions without
// stopping.
// Single-threaded: everything runs on the caller's thread; only Post may be called from other threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Engine components that advance by themselves each frame (animations, audio, navigation agents); ticked
	// after the coroutines and before LateUpdate.
	internal interface IEngineTick
	{
		void Tick(float deltaTime);
	}

	public static class EngineLoop
	{
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> ticking = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<string> pendingAdditive = new List<string>();
		static readonly List<Exception> m_exceptions = new List<Exception>();
		static string pendingLevel;
		static bool inFrame;

		// Nesting counters: objects made while creatingTemplate > 0 are prefab templates (in no scene, never
		// updated); while suspendActivation > 0 Awake/OnEnable wait (Instantiate builds the whole copy first).
		internal static int creatingTemplate;
		internal static int suspendActivation;

		// A scene load was asked for and runs at the next frame.
		public static bool loadPending { get { return pendingLevel != null || pendingAdditive.Count > 0; } }

		public static List<Exception> exceptions { get { return m_exceptions; } }

		sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float due;
			public float rate;
			public bool cancelled;
		}

		struct PendingDestroy
		{
			public Object target;
			public float due;
		}

		// ---- scenes ----

		public static void RegisterScene(string name, Action build)
		{
			if (name == null) throw new ArgumentNullException("name");
			sceneBuilders[name] = build;
		}

		internal static void RequestLoad(string name, bool additive)
		{
			if (additive) pendingAdditive.Add(name);
			else
			{
				pendingLevel = name;
				pendingAdditive.Clear();
			}
		}

		static void ProcessLoads()
		{
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in objects.ToArray())
				{
					if (go.destroyed || go.transform.parent != null) continue;
					if (!go.dontDestroyOnLoad) DestroyNow(go);
				}
				Sweep();
				Application.SetLoadedLevel(level);
				BuildScene(level);
			}
			if (pendingAdditive.Count > 0)
			{
				string[] additive = pendingAdditive.ToArray();
				pendingAdditive.Clear();
				foreach (string level in additive) BuildScene(level);
			}
		}

		static void BuildScene(string level)
		{
			Action build;
			if (!sceneBuilders.TryGetValue(level, out build) || build == null)
			{
				Debug.LogError("Level '" + level + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			try
			{
				build();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		// ---- the frame ----

		public static void RunFrame(float deltaTime = 1f / 30f)
		{
			if (inFrame) throw new InvalidOperationException("EngineLoop.RunFrame called from inside a frame.");
			inFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Action action;
				while (posted.TryDequeue(out action))
				{
					try { action(); }
					catch (Exception e) { Report(e); }
				}
				ProcessLoads();

				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					CallMessage(mb, "Start");
				}

				// FixedUpdate runs exactly once per RunFrame call, with Time.deltaTime as its
				// step, in this stub; Unity instead runs it zero or more times per frame on a
				// fixed timestep, so a short frame can skip it and a long one can run it several
				// times. The trigger pass and the WaitForFixedUpdate resumes below likewise happen
				// once per frame.
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (Updatable(mb)) CallCached(mb, ref mb.cachedFixedUpdate);
				Physics.SimulateTriggers();
				ResumeCoroutines(CoroutineWait.FixedUpdate);

				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (Updatable(mb)) CallCached(mb, ref mb.cachedUpdate);

				RunInvokes();
				ResumeCoroutines(CoroutineWait.NextFrame);

				foreach (Component c in ticking.ToArray())
				{
					if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
					if (c is Behaviour b && !b.enabled) continue;
					try { ((IEngineTick)c).Tick(Time.deltaTime); }
					catch (Exception e) { Report(e); }
				}

				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (Updatable(mb)) CallCached(mb, ref mb.cachedLateUpdate);

				// Each script's OnGUI is called once per frame here; Unity calls OnGUI several
				// times per frame, at least once to lay out and once to repaint, plus once for
				// each input event.
				GUI.BeginPass();
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (Updatable(mb)) CallCached(mb, ref mb.cachedOnGUI);
				GUI.EndPass();

				ResumeCoroutines(CoroutineWait.EndOfFrame);
				RunDestroyQueue();
				Sweep();
			}
			finally
			{
				inFrame = false;
			}
		}

		public static int RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return i;
				RunFrame(deltaTime);
			}
			return done() ? maxFrames : -1;
		}

		public static void Post(Action action)
		{
			if (action != null) posted.Enqueue(action);
		}

		// Also forgets loaded Resources, so the next load reads the files again.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			ticking.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingAdditive.Clear();
			pendingLevel = null;
			Action ignored;
			while (posted.TryDequeue(out ignored)) { }
			Time.Reset();
			Resources.ClearCache();
			Application.SetLoadedLevel("");
			m_exceptions.Clear();
		}

		static bool Updatable(MonoBehaviour mb)
		{
			return mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			ticking.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.finished);
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- objects ----

		internal static void RegisterObject(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed) yield return go;
		}

		// Active scene objects (GameObject or Object asked) or components on them of the asked type; inactive
		// ones too when asked.
		internal static IEnumerable<Object> FindLiveObjects(Type type, bool includeInactive = false)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.GetComponentsRaw())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is IEngineTick) ticking.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			RefreshBehaviour(mb);
		}

		internal static void ParentChanged(GameObject go) { RefreshActivation(go, true); }

		// Brings the Awake / OnEnable / OnDisable state of go's scripts (and its children's) in line with
		// their active and enabled state.
		internal static void RefreshActivation(GameObject go, bool recursive)
		{
			if (go.isTemplate || suspendActivation > 0 || go.destroyed) return;
			foreach (Component c in go.GetComponentsRaw())
				if (c is MonoBehaviour mb) RefreshBehaviour(mb);
			if (!recursive) return;
			foreach (Transform child in go.transform.children.ToArray())
				RefreshActivation(child.gameObject, true);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed || suspendActivation > 0) return;
			GameObject go = mb.gameObject;
			if (go == null || go.isTemplate) return;
			bool active = go.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				CallMessage(mb, "Awake");
				if (mb.destroyed) return;
				active = go.activeInHierarchy;
			}
			bool shouldEnable = active && mb.enabled;
			if (shouldEnable && !mb.enableCalled)
			{
				mb.enableCalled = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!shouldEnable && mb.enableCalled)
			{
				mb.enableCalled = false;
				CallMessage(mb, "OnDisable");
			}
			if (!go.activeInHierarchy) StopCoroutines(mb, c => true);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new PendingDestroy { target = obj, due = t <= 0f ? float.NegativeInfinity : Time.time + t });
		}

		static void RunDestroyQueue()
		{
			if (destroyQueue.Count == 0) return;
			List<PendingDestroy> due = new List<PendingDestroy>();
			for (int i = destroyQueue.Count - 1; i >= 0; i--)
			{
				if (destroyQueue[i].due <= Time.time)
				{
					due.Insert(0, destroyQueue[i]);
					destroyQueue.RemoveAt(i);
				}
			}
			foreach (PendingDestroy pd in due)
				DestroyNow(pd.target);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed || obj.destroying) return;
			obj.destroying = true;
			if (obj is GameObject go)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				obj.destroying = false;
				Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						CallMessage(mb, "OnDisable");
					}
					if (mb.awoken) CallMessage(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
					CancelInvokes(mb, null);
				}
				c.destroyed = true;
				if (c.gameObject != null) c.gameObject.RemoveComponent(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject go in all)
				foreach (Component c in go.GetComponentsRaw())
				{
					if (c is MonoBehaviour mb && mb.enableCalled && !mb.destroyed)
					{
						mb.enableCalled = false;
						CallMessage(mb, "OnDisable");
					}
				}
			foreach (GameObject go in all)
				foreach (Component c in go.GetComponentsRaw())
				{
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
						CallMessage(mb, "OnDestroy");
				}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.GetComponentsRaw())
				{
					if (c is MonoBehaviour mb)
					{
						StopCoroutines(mb, x => true);
						CancelInvokes(mb, null);
					}
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			Transform p = root.transform.parent;
			if (p != null) p.children.Remove(root.transform);
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			if (go.destroyed || (go.destroying && all.Count > 0)) return;
			go.destroying = true;
			all.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				Collect(child.gameObject, all);
		}

		// ---- script messages ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// Methods of that name declared on type or its bases up to MonoBehaviour, most derived first.
		static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (methodCache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					bool overridden = false;
					foreach (MethodInfo prev in list)
						if (prev.GetBaseDefinition() == m.GetBaseDefinition() && m.IsVirtual) overridden = true;
					if (!overridden) list.Add(m);
				}
			}
			found = list.ToArray();
			methodCache[(type, name)] = found;
			return found;
		}

		static MethodInfo FindMessage(Type type, string name)
		{
			foreach (MethodInfo m in FindMethods(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		// A type by full name, else by short name, among the loaded assemblies; one deriving from kind first.
		internal static Type FindType(string name, Type kind)
		{
			Type found;
			string key = kind.FullName + "|" + name;
			if (typeCache.TryGetValue(key, out found)) return found;
			int best = 0;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || (t.FullName != name && t.Name != name)) continue;
					int score = (kind.IsAssignableFrom(t) ? 2 : 0) + (t.FullName == name ? 1 : 0);
					if (score > best)
					{
						best = score;
						found = t;
					}
				}
			}
			if (found != null) typeCache[key] = found;
			return found;
		}

		// Calls a parameterless engine message if the script declares it; an IEnumerator result (Start)
		// runs as a coroutine.
		static void CallMessage(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMessage(mb.GetType(), message);
			if (m == null) return;
			object result;
			try
			{
				result = m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return;
			}
			if (result is IEnumerator routine && !mb.destroyed) StartCoroutine(mb, routine, message);
		}

		static void CallCached(MonoBehaviour mb, ref Action cached)
		{
			if (!mb.messagesCached)
			{
				mb.messagesCached = true;
				mb.cachedUpdate = MakeAction(mb, "Update");
				mb.cachedLateUpdate = MakeAction(mb, "LateUpdate");
				mb.cachedFixedUpdate = MakeAction(mb, "FixedUpdate");
				mb.cachedOnGUI = MakeAction(mb, "OnGUI");
			}
			if (cached == null) return;
			try
			{
				cached();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		static Action MakeAction(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMessage(mb.GetType(), message);
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			return () => m.Invoke(mb, null);
		}

		// Finds a method by name on the script (any visibility) and calls it with value when it takes one
		// parameter. False when there is no such method.
		internal static bool TryInvoke(MonoBehaviour mb, string methodName, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo chosen = null;
			foreach (MethodInfo m in FindMethods(mb.GetType(), methodName))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { chosen = m; break; }
				if (!hasValue && ps.Length == 0) { chosen = m; break; }
			}
			if (chosen == null)
			{
				foreach (MethodInfo m in FindMethods(mb.GetType(), methodName))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))) { chosen = m; break; }
				}
			}
			if (chosen == null) return false;
			object[] args = null;
			if (chosen.GetParameters().Length == 1)
			{
				Type pt = chosen.GetParameters()[0].ParameterType;
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				result = chosen.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			return true;
		}

		// SendMessage to one object: every script on it that has the method gets the call.
		internal static bool DeliverMessage(GameObject go, string methodName, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.GetComponentsRaw())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				object ignored;
				if (TryInvoke(mb, methodName, value, value != null, out ignored)) received = true;
			}
			return received;
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			m_exceptions.Add(e);
			Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (mb.destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.finished) return;
				bool more;
				try
				{
					more = co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					more = false;
				}
				if (co.finished) return;
				if (!more)
				{
					Finish(co);
					return;
				}
				object y = co.routine.Current;
				co.yieldFrame = Time.frameCount;
				co.waitTarget = null;
				if (y is WaitForSeconds wfs)
				{
					co.wait = CoroutineWait.Seconds;
					co.resumeTime = Time.time + wfs.m_Seconds;
				}
				else if (y is WaitForFixedUpdate) co.wait = CoroutineWait.FixedUpdate;
				else if (y is WaitForEndOfFrame) co.wait = CoroutineWait.EndOfFrame;
				else if (y is WWW www)
				{
					co.wait = CoroutineWait.Www;
					co.waitTarget = www;
				}
				else if (y is Coroutine || y is IEnumerator)
				{
					Coroutine inner = y as Coroutine;
					if (inner == null)
					{
						inner = StartCoroutine(co.owner, (IEnumerator)y, null);
						if (inner == null) continue;
					}
					if (inner.finished) continue;
					co.wait = CoroutineWait.Coroutine;
					co.waitTarget = inner;
				}
				else co.wait = CoroutineWait.NextFrame;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.finished = true;
			co.routine = null;
			foreach (Coroutine waiter in coroutines.ToArray())
			{
				if (!waiter.finished && waiter.wait == CoroutineWait.Coroutine && waiter.waitTarget == co)
				{
					waiter.waitTarget = null;
					Step(waiter);
				}
			}
		}

		// Resumes coroutines waiting on the given phase. NextFrame also covers WaitForSeconds, WWW and nested
		// coroutines (done after Update). Coroutines that yielded during this phase wait for the next frame.
		static void ResumeCoroutines(CoroutineWait phase)
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.finished) continue;
				bool due = false;
				switch (co.wait)
				{
					case CoroutineWait.FixedUpdate:
						due = phase == CoroutineWait.FixedUpdate && co.yieldFrame < frame;
						break;
					case CoroutineWait.EndOfFrame:
						due = phase == CoroutineWait.EndOfFrame;
						break;
					case CoroutineWait.NextFrame:
						due = phase == CoroutineWait.NextFrame && co.yieldFrame < frame;
						break;
					case CoroutineWait.Seconds:
						due = phase == CoroutineWait.NextFrame && co.yieldFrame < frame && Time.time >= co.resumeTime;
						break;
					case CoroutineWait.Www:
						due = phase == CoroutineWait.NextFrame && co.yieldFrame < frame && ((WWW)co.waitTarget).isDone;
						break;
					case CoroutineWait.Coroutine:
						due = phase == CoroutineWait.NextFrame && (co.waitTarget == null || ((Coroutine)co.waitTarget).finished);
						break;
				}
				if (due) Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner != mb || co.finished || !which(co)) continue;
				co.finished = true;
				co.routine = null;
			}
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate)
		{
			invokes.Add(new Invocation { target = mb, method = methodName, due = Time.time + time, rate = repeatRate });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string methodName)
		{
			foreach (Invocation inv in invokes)
				if (inv.target == mb && (methodName == null || inv.method == methodName)) inv.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string methodName)
		{
			foreach (Invocation inv in invokes)
				if (!inv.cancelled && inv.target == mb && (methodName == null || inv.method == methodName)) return true;
			return false;
		}

		static void RunInvokes()
		{
			List<Invocation> due = new List<Invocation>();
			foreach (Invocation inv in invokes)
				if (!inv.cancelled && inv.due <= Time.time) due.Add(inv);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Invocation inv in due)
			{
				if (inv.cancelled) continue;
				if (inv.target.destroyed)
				{
					inv.cancelled = true;
					continue;
				}
				if (inv.rate > 0f) inv.due += inv.rate;
				else inv.cancelled = true;
				object ignored;
				if (!TryInvoke(inv.target, inv.method, null, false, out ignored))
				{
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
					inv.cancelled = true;
				}
			}
		}
	}
}
