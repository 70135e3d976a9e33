// Stand-in for Unity's player loop, Time and coroutines, plus Host: the host program's control of the engine (the Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// (a namespace needs a type to exist for `using UnityEngine.SceneManagement;`)
namespace UnityEngine.SceneManagement { public static class SceneManager { } }

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime = 1f / 60, fixedDeltaTime = 1f / 60, timeScale = 1, unscaledTime;
		public static int frameCount;
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float waitUntil;
		internal int yieldFrame = -1;
		internal Coroutine waitFor;
		internal bool done;
	}

	public static class Host
	{
		public static Action<string> Log = Console.WriteLine;
		public static int frame;

		public static void Reset()
		{
			World.Reset();
			frame = 0;
			Time.time = 0; Time.unscaledTime = 0; Time.timeScale = 1; Time.frameCount = 0;
			Time.deltaTime = Time.fixedDeltaTime = 1f / 60;
			Input.Reset();
			Resources.Reset();
			GUI.Reset();
			Physics.Reset();
			Application.targetFrameRate = -1;
			QualitySettings.level = 0;
			Random.InitState(0);
			PlayerPrefs.Reload();
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			frame++;
			Time.frameCount++;
			Time.unscaledTime += 1f / 60;
			Time.deltaTime = 1f / 60;
			Input.BeginFrame();
			World.inFrame = true;
			try { Loop(); }
			finally { World.inFrame = false; }
		}

		static void Loop()
		{
			// Awake of what the host built or activated outside the loop (scene load), then Start
			foreach (MonoBehaviour b in World.Snapshot())
				if (!b.awoken && !b.destroyed && b._go.activeInHierarchy) World.DoAwake(b, true);
			foreach (MonoBehaviour b in World.Snapshot()) World.EnsureStarted(b);
			if (Time.timeScale != 0)
			{
				Time.time += Time.timeScale / 60f;
				foreach (MonoBehaviour b in World.Snapshot()) World.Message(b, "FixedUpdate");
				Physics.Step();
			}
			foreach (MonoBehaviour b in World.Snapshot()) World.Message(b, "Update");
			foreach (MonoBehaviour b in World.Snapshot()) World.Message(b, "LateUpdate");
			World.RunCoroutines();
			GUI.RunOnGUI(World.Snapshot());
			World.FlushDestroy();
			Input.EndFrame();
		}

		public static void KeyDown(KeyCode k) { Input.Press(k); }
		public static void KeyUp(KeyCode k) { Input.Release(k); }
		public static void ActionDown(string action) { Input.PressAction(action); }
		public static void ActionUp(string action) { Input.ReleaseAction(action); }
		public static void PadConnect() { Input.pads++; }
		public static void PadDisconnect() { if (Input.pads > 0) Input.pads--; }
		public static void Click(float x, float y) { Input.pendingClick = new Vector2(x, y); }
		public static void Type(string text) { GUI.pendingType = text; }
		public static void SetResource(string name, Object asset) { Resources.Set(name, asset); }
		public static GameObject MakePrefab(GameObject go)
		{
			if (go._transform._parent != null) go._transform.SetParent(null, true);
			World.SetInScene(go, false);
			return go;
		}
		public static List<GameObject> Roots()
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in World.objects)
				if (g._transform._parent == null) r.Add(g);
			return r;
		}
		// every live scene object, in creation order (for status printing and tests)
		public static List<GameObject> All() { return new List<GameObject>(World.objects); }
	}

	static class World
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();
		static List<Object> pending = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.comps) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			placeholders.Clear();
			pending.Clear();
			coroutines.Clear();
		}

		internal static void AddObject(GameObject g)
		{
			g.inScene = true;
			objects.Add(g);
		}
		internal static void AddBehaviour(MonoBehaviour b)
		{
			if (b != null && !b.destroyed) behaviours.Add(b);
		}
		internal static void SetInScene(GameObject g, bool inScene, bool recursive = true)
		{
			if (g.inScene != inScene)
			{
				g.inScene = inScene;
				if (inScene)
				{
					objects.Add(g);
					foreach (Component c in g.comps) AddBehaviour(c as MonoBehaviour);
				}
				else
				{
					objects.Remove(g);
					foreach (Component c in g.comps)
						if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
				}
			}
			if (recursive)
				foreach (Transform t in g._transform._children) SetInScene(t._go, inScene);
		}

		internal static List<MonoBehaviour> Snapshot() { return new List<MonoBehaviour>(behaviours); }

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b._go.inScene && b._go.activeInHierarchy;
		}

		internal static bool inFrame;
		// outside Host.Frame (the host building its scene) Awake waits for the next frame, so that MakePrefab'd objects never get it
		internal static void DoAwake(MonoBehaviour b, bool now = false)
		{
			if (b == null || b.awoken || !(inFrame || now)) return;
			b.awoken = true;
			Call(b, "Awake", null);
		}
		internal static void AwakeHierarchy(GameObject g, bool now = false)
		{
			if (!g.inScene || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray()) DoAwake(c as MonoBehaviour, now);
			foreach (Transform t in g._transform._children.ToArray()) AwakeHierarchy(t._go, now);
		}
		internal static void EnsureStarted(MonoBehaviour b)
		{
			if (b.started || !Live(b) || Pending(b)) return;
			if (!b.awoken) DoAwake(b, true);
			b.started = true;
			object r = Call(b, "Start", null);
			if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
		}
		internal static void Message(MonoBehaviour b, string method, params object[] args)
		{
			if (!Live(b)) return;
			EnsureStarted(b);
			if (!Live(b)) return;
			object r = Call(b, method, args);
			if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
		}
		// collision/trigger messages reach disabled behaviours too, as in Unity
		internal static void Send(GameObject g, string method, object arg)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || !g.inScene || !g.activeInHierarchy) continue;
				if (b.enabled) EnsureStarted(b);
				Call(b, method, new[] { arg });
			}
		}
		internal static bool Has(MonoBehaviour b, string method, int argc) { return Find(b.GetType(), method, argc) != null; }

		static MethodInfo Find(Type type, string name, int argc)
		{
			MethodInfo m;
			var key = (type, name, argc);
			if (cache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argc) { m = mi; break; }
				if (m != null) break;
			}
			cache[key] = m;
			return m;
		}

		internal static object Call(MonoBehaviour b, string method, object[] args)
		{
			int argc = args == null ? 0 : args.Length;
			MethodInfo m = Find(b.GetType(), method, argc);
			if (m == null && argc > 0)
			{
				// like Unity, a message method may leave out its parameter
				m = Find(b.GetType(), method, 0);
				argc = 0;
			}
			if (m == null) return null;
			try { return m.Invoke(b, argc == 0 ? null : args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			// the first stack line, and the first one in the game's code when the exception came from the engine
			string[] st = (e.StackTrace ?? "").Split('\n');
			string where = st[0].TrimEnd();
			if (where.StartsWith("   at UnityEngine.") || where.StartsWith("   at Rewired."))
				foreach (string l in st)
					if (!l.StartsWith("   at UnityEngine.") && !l.StartsWith("   at Rewired.") && !l.StartsWith("   at System.")) { where += "\n" + l.TrimEnd(); break; }
			Host.Log(e.GetType().FullName + ": " + e.Message + "\n" + where);
		}

		internal static GameObject Find(string name)
		{
			int slash = name.IndexOf('/');
			if (slash == 0) return Find(name.Substring(1));
			if (slash > 0)
			{
				GameObject parent = Find(name.Substring(0, slash));
				return parent == null ? null : parent._transform.Find(name.Substring(slash + 1))._go;
			}
			// as in Unity, a name that only inactive objects carry gives null; only a name nothing carries gives a placeholder
			GameObject p;
			placeholders.TryGetValue(name, out p);
			bool carried = false;
			foreach (GameObject g in objects)
				if (!g.destroyed && g.name == name && g != p)
				{
					if (g.activeInHierarchy) return g;
					carried = true;
				}
			if (carried) return null;
			if (p != null && !p.destroyed) return p;
			p = new GameObject(name);
			p.placeholder = true;
			placeholders[name] = p;
			return p;
		}

		internal static void Destroy(Object o)
		{
			if (Object.IsNull(o) || o is Transform) return;
			pending.Add(o);
		}

		// a behaviour destroyed before its first frame never starts, as in Unity
		static bool Pending(MonoBehaviour b)
		{
			if (pending.Count == 0) return false;
			if (pending.Contains(b)) return true;
			for (Transform t = b._go._transform; t != null; t = t._parent)
				if (pending.Contains(t._go)) return true;
			return false;
		}

		internal static void FlushDestroy()
		{
			while (pending.Count > 0)
			{
				List<Object> list = new List<Object>(pending);
				pending.Clear();
				foreach (Object o in list)
				{
					if (o.destroyed) continue;
					GameObject g = o as GameObject;
					if (g != null)
					{
						Transform p = g._transform._parent;
						if (p != null) p._children.Remove(g._transform);
						g._transform._parent = null;
						Kill(g);
					}
					else KillComponent((Component)o);
				}
			}
		}

		static void Kill(GameObject g)
		{
			foreach (Transform t in g._transform._children.ToArray()) Kill(t._go);
			foreach (Component c in g.comps.ToArray()) KillComponent(c);
			g.destroyed = true;
			if (g.inScene) objects.Remove(g);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && b._go.inScene) Call(b, "OnDestroy", null);
			c.destroyed = true;
			if (!(c is Transform)) c._go.comps.Remove(c);
			if (b != null)
			{
				behaviours.Remove(b);
				StopCoroutines(b);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator e)
		{
			Coroutine c = new Coroutine();
			c.owner = b;
			c.stack.Push(e);
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)b) c.done = true;
		}
		internal static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner._go.activeInHierarchy) { c.done = true; continue; }
				if (c.waitFor != null && !c.waitFor.done) continue;
				if (Time.time < c.waitUntil || c.yieldFrame == Host.frame) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}
		static void Step(Coroutine c)
		{
			c.waitFor = null;
			while (c.stack.Count > 0)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); c.done = true; return; }
				if (!more) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is WaitForSeconds) { c.waitUntil = Time.time + ((WaitForSeconds)y).seconds; return; }
				if (y is Coroutine) { c.waitFor = (Coroutine)y; return; }
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.yieldFrame = Host.frame;
				return;
			}
			c.done = true;
		}
	}
}
