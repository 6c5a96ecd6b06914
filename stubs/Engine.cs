// Stand-in for the Unity engine (part 1: the host - frame loop, lifecycle, coroutines, scenes, prefabs,
// input feed, Time), used because no engine runs here. Hosts and tests drive it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	internal class SceneData
	{
		public string name;
		public List<GameObject> objects = new List<GameObject>();
		public SceneData(string name) { this.name = name; }
	}

	public static class Time
	{
		/// <summary>
		/// Plain writable fields here, where Unity's Time.deltaTime and Time.time are read-only to
		/// scripts.
		/// </summary>
		public static float deltaTime, unscaledDeltaTime, time, realtimeSinceStartup;
		public static float timeScale = 1f;
		/// <summary>
		/// Internal here, so scripts cannot read it, unlike Unity's public Time.frameCount.
		/// </summary>
		internal static int frameCount;
	}

	public static class Engine
	{
		/// <summary>
		/// Every frame advances time by this fixed step, unlike Unity, where deltaTime is the
		/// measured length of the last frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static event Action OnFrame;
		public static event Action OnReset;
		public static bool quitRequested;
		public static string resourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> builtPrefabs = new Dictionary<string, GameObject>();
		internal static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();

		static List<SceneData> scenes = new List<SceneData>();
		static SceneData activeScene;
		static SceneData ddol = new SceneData("DontDestroyOnLoad");
		static SceneData assets = new SceneData("(assets)");
		static readonly Stack<SceneData> context = new Stack<SceneData>();
		static List<Component> live = new List<Component>();
		static List<Coroutine> running = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();
		class SceneRequest { public bool load; public string name; public LoadSceneMode mode; }
		static List<SceneRequest> sceneRequests = new List<SceneRequest>();
		internal static List<EventSystem> eventSystems = new List<EventSystem>();

		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
		internal static bool pointerDown;
		internal static Vector3 pointerPos, tilt;

		// ---------------- host API ----------------
		public static void Reset(string prefsFile)
		{
			foreach (SceneData s in scenes.Concat(new[] { ddol, assets }))
				foreach (GameObject go in s.objects) { go.destroyed = true; foreach (Component c in go.comps) c.destroyed = true; }
			scenes = new List<SceneData>(); activeScene = null;
			ddol = new SceneData("DontDestroyOnLoad");
			assets = new SceneData("(assets)");
			context.Clear(); live = new List<Component>(); running = new List<Coroutine>();
			destroyQueue = new List<Object>(); sceneRequests = new List<SceneRequest>();
			eventSystems.Clear(); builtPrefabs.Clear(); resourceCache.Clear();
			Physics2DState.Clear();
			keysDown.Clear(); keysNext.Clear(); pointerDown = false; pointerPos = Vector3.zero; tilt = Vector3.zero;
			Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f; Time.frameCount = 0;
			quitRequested = false;
			// Reseeded with 0 on every reset, so random values repeat from run to run; Unity seeds
			// its generator differently on each launch.
			Random.InitState(0);
			PlayerPrefs.Load(prefsFile);
			OnReset?.Invoke();
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameTime;
			keysDown = keysNext; keysNext = new HashSet<KeyCode>();

			ProcessSceneRequests();
			Component[] snap = live.ToArray();
			foreach (Component c in snap)
				if (c is MonoBehaviour mb && !mb.started && mb.enabledState && !mb.destroyed)
				{
					mb.started = true;
					object r = Call(mb, "Start");
					if (r is IEnumerator e && mb.enabledState) StartCoroutine(mb, e);
				}
			// Frame calls Update on each started behaviour but calls no LateUpdate afterwards,
			// which Unity sends once all Updates are done.
			foreach (Component c in snap)
				if (c is MonoBehaviour mb && mb.started && mb.enabledState && !mb.destroyed) Call(mb, "Update");
			StepCoroutines();
			foreach (Component c in live.ToArray())
				if (c is Animator a && a.enabledState && !a.destroyed) a.Step(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
			if (OnFrame != null)
				foreach (Action a in OnFrame.GetInvocationList())
				{
					try { a(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			// 2D physics steps once per frame here, after Update, coroutines, animators and
			// tweens, whereas Unity runs physics in fixed time steps before Update.
			Physics2DState.Step(live);
			ProcessDestroyQueue();
			keysDown.Clear();
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < n && !quitRequested; i++) Frame();
		}

		public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

		public static T Prefab<T>(string path) where T : Object
		{
			GameObject root = PrefabRoot(path);
			if (root == null) return null;
			if (typeof(T) == typeof(GameObject)) return root as T;
			return root.GetComponent(typeof(T)) as T;
		}

		internal static GameObject PrefabRoot(string path)
		{
			if (builtPrefabs.TryGetValue(path, out GameObject root)) return root;
			if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
			context.Push(assets);
			try { root = build(); }
			finally { context.Pop(); }
			builtPrefabs[path] = root;
			return root;
		}

		public static IEnumerable<Scene> LoadedScenes { get { return scenes.Where(s => s.name != "" || s.objects.Count > 0).Select(s => new Scene(s)).ToList(); } }

		public static IEnumerable<GameObject> SceneObjects(Scene s)
		{
			return s.data == null ? new List<GameObject>() : s.data.objects.Where(g => !g.destroyed).ToList();
		}

		public static GameObject Find(string name)
		{
			for (int i = scenes.Count - 1; i >= 0; i--)
				foreach (GameObject go in scenes[i].objects)
					if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			foreach (GameObject go in ddol.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static bool Click(GameObject go)
		{
			EventSystem es = EventSystem.current;
			// Click calls the button's onClick or flips the toggle directly, with no pointer
			// position or Unity raycast; the Covered check stands in for the raycast.
			if (go == null || es == null || !es.enabled || !go.activeInHierarchy || Covered(go)) return false;
			Button b = go.GetComponent<Button>();
			if (b != null)
			{
				if (!b.interactable || !b.enabled) return false;
				b.onClick.Invoke();
				return true;
			}
			Toggle tg = go.GetComponent<Toggle>();
			if (tg != null)
			{
				if (!tg.interactable || !tg.enabled) return false;
				tg.isOn = !tg.isOn;
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the tap on the object lands on another graphic, as the UI raycaster decides: an
		/// active raycast-target graphic stretched over the object's canvas and drawn after it.
		/// </summary>
		public static bool Covered(GameObject go)
		{
			Transform canvas = go.transform;
			while (canvas != null && canvas.GetComponent<Canvas>() == null) canvas = canvas.parent;
			bool drawnAfter = false;
			return canvas != null && Covers(canvas, go.transform, ref drawnAfter);
		}

		// Depth first, in drawing order; the object's own children pass their taps on to it.
		static bool Covers(Transform node, Transform target, ref bool drawnAfter)
		{
			if (node == target) { drawnAfter = true; return false; }
			if (!node.gameObject.activeInHierarchy) return false;
			Graphic g = node.GetComponent<Graphic>();
			// Only a graphic anchored to stretch over its parent counts as covering, and its
			// offsets are not checked; Unity's GraphicRaycaster blocks with any raycast-target
			// graphic under the tap point, whatever its size.
			if (drawnAfter && g != null && g.enabled && g.raycastTarget && node is RectTransform r
				&& r.anchorMin.Equals(Vector2.zero) && r.anchorMax.Equals(Vector2.one)) return true;
			foreach (Transform child in node.children)
				if (Covers(child, target, ref drawnAfter)) return true;
			return false;
		}

		public static void PressKey(KeyCode k) { keysNext.Add(k); }
		public static void SetPointer(bool down, Vector2 screenPos) { pointerDown = down; pointerPos = screenPos; }
		public static void SetTilt(Vector3 acceleration) { tilt = acceleration; }

		// ---------------- object registry & lifecycle ----------------
		internal static void PushContext(SceneData s) { context.Push(s); }
		internal static void PopContext() { context.Pop(); }
		internal static SceneData TargetScene()
		{
			if (context.Count > 0) return context.Peek();
			if (activeScene == null) { activeScene = new SceneData(""); scenes.Add(activeScene); }
			return activeScene;
		}
		internal static bool IsAsset(GameObject go) { return go.m_Scene == assets; }

		internal static void Register(GameObject go)
		{
			go.m_Scene = TargetScene();
			go.m_Scene.objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			if (c.go.m_Scene != assets) live.Add(c);
		}

		/// <summary>
		/// While a scene builder runs, Awake and OnEnable are held back until LoadNow refreshes the
		/// new objects after the builder returns. Unity's AddComponent, by contrast, calls Awake at
		/// once on an active object. Prefab assets never get these calls.
		/// </summary>
		static bool Suspended(GameObject go) { return context.Count > 0 || go.m_Scene == assets || go.destroyed; }

		internal static void Refresh(GameObject go)
		{
			if (Suspended(go)) return;
			foreach (Component c in go.comps.ToArray()) RefreshComponent(c);
			foreach (Transform ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
		}

		internal static void RefreshComponent(Component c)
		{
			if (c.destroyed || Suspended(c.go)) return;
			bool act = c.go.activeInHierarchy;
			if (act && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				if (c.destroyed) return;
				act = c.go.activeInHierarchy;
			}
			bool en = act && (!(c is Behaviour b) || b.enabled);
			if (en && !c.enabledState)
			{
				c.enabledState = true;
				c.EngineEnable();
				Call(c, "OnEnable");
			}
			else if (!en && c.enabledState)
			{
				c.enabledState = false;
				c.EngineDisable();
				Call(c, "OnDisable");
			}
			if (!c.go.activeInHierarchy && c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		internal static void Reparented(GameObject go)
		{
			Transform p = go.transform.parent;
			if (p != null && p.gameObject.m_Scene != go.m_Scene) MoveToScene(go, p.gameObject.m_Scene);
			Refresh(go);
		}

		static void MoveToScene(GameObject go, SceneData s)
		{
			go.m_Scene.objects.Remove(go);
			go.m_Scene = s;
			s.objects.Add(go);
			foreach (Transform ch in go.transform.children) MoveToScene(ch.gameObject, s);
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go == null || go.destroyed || go.m_Scene == assets) return;
			go = go.transform.root.gameObject;
			if (go.m_Scene != ddol) MoveToScene(go, ddol);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) return m;
			return null;
		}

		internal static object Call(object target, string name)
		{
			(Type, string) key = (target.GetType(), name);
			if (!methodCache.TryGetValue(key, out MethodInfo m)) methodCache[key] = m = FindMethod(target.GetType(), name, 0);
			if (m == null) return null;
			return Invoke(m, target, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		// ---------------- destroy ----------------
		internal static void QueueDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj is Component c ? c.go : obj as GameObject;
			if (go != null && go.m_Scene == assets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			destroyQueue.Add(obj);
		}

		static void ProcessDestroyQueue()
		{
			List<Object> due = destroyQueue;
			destroyQueue = new List<Object>();
			foreach (Object o in due) DestroyNow(o);
			live.RemoveAll(c => c.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				Transform p = go.transform.parent;
				DisableTree(go);
				DestroyTree(go);
				if (p != null) p.children.Remove(go.transform);
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component.");
			else if (obj is Component c)
			{
				if (c.enabledState) { c.enabledState = false; c.EngineDisable(); Call(c, "OnDisable"); }
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c.awoken) Call(c, "OnDestroy");
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DisableTree(GameObject go)
		{
			foreach (Component c in go.comps.ToArray())
			{
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c.enabledState) { c.enabledState = false; c.EngineDisable(); Call(c, "OnDisable"); }
			}
			foreach (Transform ch in go.transform.children.ToArray()) DisableTree(ch.gameObject);
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.comps.ToArray()) if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
			foreach (Transform ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
			foreach (Component c in go.comps) { if (c is MonoBehaviour mb) mb.StopAllCoroutines(); c.destroyed = true; }
			go.destroyed = true;
			go.m_Scene.objects.Remove(go);
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.destroyed || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			co.frame = Time.frameCount;
			mb.coroutines.Add(co);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			co.done = true;
			co.owner.coroutines.Remove(co);
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done || co.frame == Time.frameCount) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { StopCoroutine(co); continue; }
				if (!Ready(co)) continue;
				co.frame = Time.frameCount;
				Advance(co);
			}
			running.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case WaitForSeconds _: return Time.time >= co.waitUntil - 1e-5f;
				case Coroutine c: return c.done;
				default: return true;
			}
		}

		static void Advance(Coroutine co)
		{
			co.wait = null;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); StopCoroutine(co); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						StopCoroutine(co);
						// a coroutine waiting for this one goes on in the same frame, as in the engine
						foreach (Coroutine waiter in co.waiters) if (!waiter.done && waiter.wait == co) { waiter.frame = Time.frameCount; Advance(waiter); }
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator e2) { co.stack.Push(e2); continue; }
				if (y is Coroutine c && c.done) continue;
				co.wait = y;
				if (y is Coroutine cw) cw.waiters.Add(co);
				if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				return;
			}
		}

		// ---------------- scenes ----------------
		internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
		{
			if (name == null || !sceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			sceneRequests.Add(new SceneRequest { load = true, name = name, mode = mode });
			return new AsyncOperation();
		}

		internal static AsyncOperation RequestUnload(string name)
		{
			if (!scenes.Any(s => s.name == name) && !sceneRequests.Any(r => r.load && r.name == name))
			{
				Debug.LogError("Scene to unload is invalid: " + name);
				return null;
			}
			sceneRequests.Add(new SceneRequest { load = false, name = name });
			return new AsyncOperation();
		}

		static void ProcessSceneRequests()
		{
			List<SceneRequest> reqs = sceneRequests;
			sceneRequests = new List<SceneRequest>();
			foreach (SceneRequest r in reqs)
			{
				if (r.load) LoadNow(r.name, r.mode);
				else UnloadNow(r.name);
			}
		}

		static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData s in scenes.ToArray()) UnloadData(s);
				scenes.Clear();
				activeScene = null;
			}
			SceneData sd = new SceneData(name);
			scenes.Add(sd);
			if (mode == LoadSceneMode.Single || activeScene == null) activeScene = sd;
			context.Push(sd);
			try { sceneBuilders[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { context.Pop(); }
			// objects the builder made (some may have been moved to DontDestroyOnLoad); refreshing is idempotent
			foreach (GameObject go in sd.objects.Concat(ddol.objects).ToArray())
				foreach (Component c in go.comps.ToArray()) RefreshComponent(c);
		}

		static void UnloadNow(string name)
		{
			SceneData s = scenes.FirstOrDefault(x => x.name == name);
			if (s == null) { Debug.LogError("Scene to unload is invalid: " + name); return; }
			UnloadData(s);
			scenes.Remove(s);
			if (activeScene == s) activeScene = scenes.FirstOrDefault();
		}

		static void UnloadData(SceneData s)
		{
			foreach (GameObject go in s.objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
		}
	}
}
