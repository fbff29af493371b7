// Stands in for the Unity engine: the frame loop, scenes, time, input, saved data and logging.
// The host (the example or a test) registers scenes and assets, sets input and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: what Unity's editor and player do around the scripts.</summary>
	public static class Host
	{
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static Action<string> Log = Console.WriteLine;
		public static Action<int> SceneOpened;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		public static int FrameCount;

		public static void RegisterScene(int index, Action build) => scenes[index] = build;
		public static void Resource(string path, Object asset) => resources[path] = asset;

		/// <summary>Makes a hierarchy an asset: in no scene, found by nothing, sent no messages.</summary>
		public static GameObject Prefab(GameObject go)
		{
			foreach (var t in go.transform.Tree()) t.gameObject.prefab = true;
			return go;
		}

		/// <summary>Builds objects as a scene loads: their Awake and OnEnable come after the build.</summary>
		public static void Build(Action build)
		{
			int from = Engine.objects.Count;
			Engine.deferring++;
			try { build(); }
			finally { Engine.deferring--; }
			if (Engine.deferring > 0) return;
			foreach (var go in Engine.objects.Skip(from).ToList())
				if (!go.destroyed && go.activeInHierarchy) Engine.WakeObject(go);
		}

		/// <summary>Opens scene n at once, as opening it in the editor does.</summary>
		public static void LoadScene(int index)
		{
			Engine.pendingLoad = -1;
			foreach (var go in Engine.Live().Where(g => g.transform.parent == null && !g.keep).ToList()) Engine.DestroyNow(go);
			Application.loadedLevel = index;
			SceneOpened?.Invoke(index);
			if (scenes.TryGetValue(index, out var build)) Build(build);
		}

		/// <summary>One frame: Start, Update, coroutines, fixed steps with physics, visibility, then
		/// destroys and a pending scene load.</summary>
		public static void Frame(float dt = 1f / 60)
		{
			FrameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Engine.Starts();
			foreach (var m in Engine.scripts.ToArray())
				if (m.started && m.isActiveAndEnabled) Messages.Send(m, "Update");
			Engine.Coroutines();
			Engine.fixedTime += dt * Time.timeScale;
			// Fixed steps run here, after Update and coroutines, while Unity runs FixedUpdate and
			// physics before Update. Nothing here caps how many steps a long frame runs, as
			// Unity's Time.maximumDeltaTime does.
			while (Time.timeScale > 0 && Engine.fixedTime >= Time.fixedDeltaTime - 1e-6f)
			{
				Engine.fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Engine.Starts();
				foreach (var m in Engine.scripts.ToArray())
					if (m.started && m.isActiveAndEnabled) Messages.Send(m, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt * Time.timeScale;
			}
			Camera.Visibility();
			Engine.Destroys();
			Input.EndFrame();
			if (Engine.pendingLoad >= 0) LoadScene(Engine.pendingLoad);
		}

		/// <summary>Live scene objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> SceneObjects => Engine.Live();
		public static IReadOnlyDictionary<string, object> SavedPrefs => PlayerPrefs.prefs;

		/// <summary>Back to a fresh start: no objects, no saved data, default time and input.</summary>
		public static void Reset()
		{
			foreach (var go in Engine.Live().Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(go);
			Engine.objects.Clear(); Engine.scripts.Clear(); Engine.destroyQueue.Clear();
			Physics.Clear(); Renderer.all.Clear();
			PlayerPrefs.prefs.Clear();
			Time.timeScale = 1; Engine.fixedTime = 0; Engine.pendingLoad = -1;
			AudioListener.volume = 1; Application.loadedLevel = 0;
			Input.Clear(); Random.InitState(0);
			Errors.Clear(); QuitRequested = false; FrameCount = 0;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static int deferring, pendingLoad = -1;
		internal static float fixedTime;
		internal static bool Deferring => deferring > 0;

		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !g.prefab);

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour m) scripts.Add(m);
			else if (c is Collider col) Physics.colliders.Add(col);
			else if (c is Rigidbody rb) Physics.bodies.Add(rb);
			else if (c is Renderer r) Renderer.all.Add(r);
		}

		static void Unregister(Component c)
		{
			if (c is MonoBehaviour m) scripts.Remove(m);
			else if (c is Collider col) Physics.colliders.Remove(col);
			else if (c is Rigidbody rb) Physics.bodies.Remove(rb);
			else if (c is Renderer r) Renderer.all.Remove(r);
		}

		internal static void Wake(MonoBehaviour m)
		{
			if (!m.awoken) { m.awoken = true; Messages.Send(m, "Awake"); }
			if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) Messages.Send(m, "OnEnable");
		}

		internal static void WakeObject(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && go.activeInHierarchy) Wake(m);
		}

		internal static void Arrive(GameObject clone)
		{
			if (Deferring || !clone.activeInHierarchy) return;
			foreach (var t in clone.transform.Tree())
				if (t.gameObject.activeInHierarchy) WakeObject(t.gameObject);
		}

		internal static void ActivityChanged(Transform root, List<bool> before)
		{
			if (Deferring) return;
			var tree = root.Tree().ToList();
			for (int i = 0; i < tree.Count && i < before.Count; i++)
			{
				GameObject go = tree[i].gameObject;
				if (go.activeInHierarchy == before[i]) continue;
				if (go.activeInHierarchy) WakeObject(go);
				else
					foreach (var c in go.components.ToArray())
						if (c is MonoBehaviour m && m.awoken && m.enabled && !m.destroyed)
						{
							m.coroutines.Clear();
							Messages.Send(m, "OnDisable");
						}
			}
		}

		internal static void Starts()
		{
			foreach (var m in scripts.ToArray())
				if (!m.started && m.awoken && m.isActiveAndEnabled)
				{
					m.started = true;
					Messages.Send(m, "Start");
				}
		}

		internal static void Coroutines()
		{
			foreach (var m in scripts.ToArray())
			{
				if (m.coroutines.Count == 0 || !m.gameObject.activeInHierarchy || m.destroyed) continue;
				foreach (var c in m.coroutines.ToArray())
				{
					if (c.frame == Host.FrameCount) continue;
					if (c.wait > 0) { c.wait -= Time.deltaTime; if (c.wait > 0) continue; }
					Step(m, c);
				}
			}
		}

		internal static void Step(MonoBehaviour m, Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Error(m, "coroutine", e); more = false; }
			if (!more) { m.coroutines.Remove(c); return; }
			// Only WaitForSeconds waits for time here. Any other yielded value, a started
			// Coroutine included, resumes on the next frame, whereas Unity waits for a yielded
			// coroutine to finish.
			c.wait = c.routine.Current is WaitForSeconds w ? w.seconds : 0;
			c.frame = Host.FrameCount;
		}

		internal static void Destroys()
		{
			var queue = destroyQueue.Distinct().ToList();
			destroyQueue.Clear();
			foreach (var o in queue)
				if (o is GameObject go) DestroyNow(go);
				else if (o is Component c && !c.destroyed)
				{
					if (c is MonoBehaviour m && m.awoken && m.isActiveAndEnabled) Messages.Send(m, "OnDisable");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					Unregister(c);
				}
		}

		internal static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy) go.SetActive(false);
			foreach (var t in go.transform.Tree().ToList())
			{
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
				foreach (var c in t.gameObject.components) { c.destroyed = true; Unregister(c); }
			}
			go.transform.SetParentRaw(null);
		}

		internal static void Error(MonoBehaviour m, string message, Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string line = $"{e.GetType().Name} in {m.GetType().Name}.{message}: {e.Message}";
			Host.Errors.Add(line + "\n" + e.StackTrace);
			Host.Log(line);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { None, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, LeftAlt, G }
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<Touch> touches = new List<Touch>();

		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => up.Contains(k);
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int i) => touches[i];

		/// <summary>The host's hands: a key goes down (held from this frame) or up.</summary>
		public static void SetKey(KeyCode k, bool pressed)
		{
			if (pressed && held.Add(k)) down.Add(k);
			if (!pressed && held.Remove(k)) up.Add(k);
		}

		/// <summary>The fingers seen by the next frame. After it, Began and Moved touches stay as
		/// Stationary, and Ended ones are gone.</summary>
		public static void SetTouches(params Touch[] t) => touches = t.ToList();

		internal static void EndFrame()
		{
			down.Clear(); up.Clear();
			touches = touches.Where(t => t.phase != TouchPhase.Ended)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = new Vector2(0, 0); return t; }).ToList();
		}

		internal static void Clear() { held.Clear(); down.Clear(); up.Clear(); touches.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain writable fields fixed at 1280 by 720; in Unity they are read-only and
		/// follow the real window.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// Always false here; Unity gives true when the game runs in the editor.
		/// </summary>
		public static bool isEditor => false;
		/// <summary>Loads at the end of this frame.</summary>
		public static void LoadLevel(int index) { Engine.pendingLoad = index; }
		/// <summary>
		/// Only sets a flag for the host, whereas Unity's player closes the application.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Saved values live only in memory here, while Unity keeps PlayerPrefs on disk between
		/// runs.
		/// </summary>
		internal static readonly SortedDictionary<string, object> prefs = new SortedDictionary<string, object>();
		public static int GetInt(string key) => prefs.TryGetValue(key, out var v) && v is int i ? i : 0;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static string GetString(string key) => prefs.TryGetValue(key, out var v) && v is string s ? s : "";
		public static void SetString(string key, string value) => prefs[key] = value;
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteAll() => prefs.Clear();
	}

	public static class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;
		public static void Log(object message) => Host.Log(message?.ToString() ?? "Null");
		/// <summary>
		/// Draws nothing here; Unity draws the ray in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		public static Object Load(string path) => Host.resources.TryGetValue(path, out var o) ? o : null;
	}
}
