// Stand-in for the Unity engine (not Unity's code): the frame loop as the engine runs it, and
// the host's part (scene loading, frames, the mouse) that the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static bool loading;
		private static string pendingLevel;
		internal static int frame;
		internal static double time;

		/// <summary>Builds the objects of the level of that name, as the engine loads a scene.</summary>
		public static Action<string> BuildLevel;

		/// <summary>Runs build as a scene load: every object gets its fields before any Awake.</summary>
		public static void Load(Action build)
		{
			loading = true;
			int first = objects.Count;
			try { build(); }
			finally { loading = false; }
			foreach (GameObject go in objects.Skip(first).ToList())
				if (go.transform.parent == null) Activate(go);
		}

		public static void Press(float x, float y) { Input.mousePosition = new Vector3(x, y); Input.held = Input.down = true; }

		public static void Move(float x, float y) { Input.mousePosition = new Vector3(x, y); }

		public static void Release(float x, float y) { Input.mousePosition = new Vector3(x, y); Input.held = false; Input.up = true; }

		/// <summary>One frame: physics, Start, Update, coroutines, then what the frame destroyed or loaded.</summary>
		public static void Frame(float deltaTime = 1 / 60f)
		{
			frame++;
			time += deltaTime;
			Time.deltaTime = deltaTime;
			Physics2D.Step(deltaTime);
			List<MonoBehaviour> scripts;
			while ((scripts = ActiveComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(s => s.enabled && !s.started).ToList()).Count > 0)
				foreach (MonoBehaviour s in scripts) { s.started = true; Call(s, "Start", null); }
			foreach (MonoBehaviour s in ActiveComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToList())
				if (s && s.enabled && s.started && s.gameObject.activeInHierarchy) Call(s, "Update", null);
			foreach (Coroutine c in coroutines.ToList())
				if (frame >= c.resumeFrame && time >= c.resumeTime - 1e-6) Step(c);
			Input.down = Input.up = false;
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(go);
				Application.loadedLevelName = level;
				if (BuildLevel != null) Load(() => BuildLevel(level));
			}
		}

		public static void Run(float seconds)
		{
			for (double end = time + seconds - 1e-6; time < end; ) Frame();
		}

		/// <summary>Ends every object, the kept ones too, and starts the clock again.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			frame = 0;
			time = 0;
			Input.held = Input.down = Input.up = false;
			Application.loadedLevelName = "";
			Screen.SetResolution(1024, 768, false);
		}

		internal static void LoadLevel(string name) { pendingLevel = name; }

		internal static IEnumerable<Component> ActiveComponents(Type type)
		{
			return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType);
		}

		internal static void Awaken(Component c)
		{
			if (loading || !(c is MonoBehaviour m) || m.awoken) return;
			m.awoken = true;
			Call(m, "Awake", null);
			if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable", null);
		}

		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in root.transform.Hierarchy().ToList())
				if (go.activeInHierarchy)
					foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
						if (!m.awoken) Awaken(m);
						else if (m.enabled) Call(m, "OnEnable", null);
		}

		/// <summary>Coroutines end with their object's deactivation.</summary>
		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			if (!wasActive && go.activeInHierarchy) Activate(go);
			else if (wasActive && !go.activeInHierarchy)
				coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
		}

		private static void DestroyNow(Object o)
		{
			if (o is Component c && !(o is Transform))
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			GameObject root = o as GameObject ?? ((Component)o).gameObject;
			if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
			foreach (GameObject go in root.transform.Hierarchy().ToList())
			{
				go.destroyed = true;
				go.components.ForEach(x => x.destroyed = true);
				objects.Remove(go);
			}
			coroutines.RemoveAll(x => x.owner.destroyed);
		}

		/// <summary>Calls the script's own method of that name, whatever its access; a script's
		/// exception is logged and the frame goes on.</summary>
		internal static object Call(MonoBehaviour script, string name, object argument)
		{
			MethodInfo method;
			if (!methods.TryGetValue((script.GetType(), name), out method))
			{
				for (Type t = script.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				methods[(script.GetType(), name)] = method;
			}
			if (method == null) return null;
			try { return method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			if (Step(c)) coroutines.Add(c);
			return c;
		}

		private static bool Step(Coroutine c)
		{
			bool running = false;
			try { running = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); }
			if (!running) { coroutines.Remove(c); return false; }
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.resumeFrame = frame + 1;
			c.resumeTime = wait == null ? 0 : time + wait.seconds;
			return true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		internal static bool held, down, up;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		/// <summary>
		/// Only button 0 is tracked; any other button number reads false, while Unity also reports
		/// the right and middle buttons as 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		/// <summary>
		/// Each of the three log methods writes a line of text to standard error. Unity's console,
		/// log levels and stack trace views are not imitated.
		/// </summary>
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}
}
