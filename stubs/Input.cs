// Stand-in for UnityEngine's Input, Screen, Application, PlayerPrefs, QualitySettings, Resources, TouchScreenKeyboard and Debug, and for Rewired's ReInput (neither is available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5,
		A = 97, D = 100, M = 109, N, S = 115, W = 119,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), pendDown = new HashSet<KeyCode>(), pendUp = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static HashSet<string> actHeld = new HashSet<string>(), actPendDown = new HashSet<string>(), actDown = new HashSet<string>(), actPendUp = new HashSet<string>(), actUp = new HashSet<string>();
		internal static int pads;
		internal static Vector2? pendingClick, click;
		static Vector3 mouse;

		internal static void Reset()
		{
			held.Clear(); pendDown.Clear(); pendUp.Clear(); down.Clear(); up.Clear();
			actHeld.Clear(); actPendDown.Clear(); actDown.Clear(); actPendUp.Clear(); actUp.Clear();
			pads = 0; pendingClick = null; click = null; mouse = Vector3.zero;
		}
		internal static void Press(KeyCode k) { held.Add(k); pendDown.Add(k); }
		internal static void Release(KeyCode k) { held.Remove(k); pendUp.Add(k); }
		internal static void PressAction(string a) { actHeld.Add(a); actPendDown.Add(a); }
		internal static void ReleaseAction(string a) { actHeld.Remove(a); actPendUp.Add(a); }
		internal static void BeginFrame()
		{
			Swap(down, pendDown); Swap(up, pendUp); Swap(actDown, actPendDown); Swap(actUp, actPendUp);
			click = pendingClick;
			pendingClick = null;
			if (click != null) mouse = new Vector3(click.Value.x, Screen.height - click.Value.y, 0);
		}
		static void Swap<T>(HashSet<T> now, HashSet<T> pend)
		{
			now.Clear();
			now.UnionWith(pend);
			pend.Clear();
		}
		internal static void EndFrame() { click = null; }

		public static bool GetKey(KeyCode k) { return held.Contains(k) || down.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetMouseButton(int b) { return b == 0 && click != null; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static string[] GetJoystickNames()
		{
			string[] names = new string[pads];
			for (int i = 0; i < pads; i++) names[i] = "Pad " + (i + 1);
			return names;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1334; } }
		public static int height { get { return 750; } }
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31 }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static void OpenURL(string url) { Host.Log("OpenURL: " + url); }
	}

	public static class QualitySettings
	{
		public static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string path;

		static Dictionary<string, object> V { get { if (values == null) Reload(); return values; } }

		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".toonshooters2", "playerprefs.txt");
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length < 3) continue;
				string key = Unescape(p[1]), v = p[2];
				if (p[0] == "i") values[key] = int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
				else if (p[0] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
				else values[key] = Unescape(v);
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else b.Append(c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in V)
			{
				string tag = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value is int ? kv.Value.ToString() : Escape((string)kv.Value);
				b.Append(tag).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(v).Append('\n');
			}
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(path, b.ToString());
		}

		// written at once (Unity writes on Save or quit; a test's process may not quit cleanly)
		static void Set(string key, object v) { V[key] = v; Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return V.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { object v; return V.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return V.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> set = new Dictionary<string, Object>();
		static Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();

		internal static void Reset() { set.Clear(); blanks.Clear(); }
		internal static void Set(string name, Object asset) { set[name] = asset; }

		// untyped: what the host set, else a blank prefab (the code loads prefabs this way)
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (set.TryGetValue(path, out o) && type.IsInstanceOfType(o)) return o;
			if (type == typeof(Object)) type = typeof(GameObject);
			if (blanks.TryGetValue((path, type), out o)) return o;
			if (type == typeof(GameObject))
			{
				GameObject g = new GameObject(path, false);
				g.placeholder = true;
				o = g;
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject g = new GameObject(path, false);
				g.placeholder = true;
				o = g.AddComponent(type);
			}
			else
			{
				o = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
				o.name = path;
			}
			blanks[(path, type)] = o;
			return o;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static void UnloadUnusedAssets() { }
	}

	public enum TouchScreenKeyboardType { Default = 0, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		public string text;
		public bool done;
		// The host has no on-screen keyboard: an opened keyboard is at once done with the text the host typed (Host.Type), else empty.
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure)
		{
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			k.text = GUI.typing ?? GUI.pendingType ?? text;
			GUI.typing = GUI.pendingType = null;
			k.done = true;
			return k;
		}
	}
}

namespace Rewired
{
	using UnityEngine;

	public static class ReInput
	{
		public static bool isReady { get { return true; } }
		static PlayerHelper helper = new PlayerHelper();
		public static PlayerHelper players { get { return helper; } }

		public sealed class PlayerHelper
		{
			Dictionary<int, Player> list = new Dictionary<int, Player>();
			public Player GetPlayer(int playerId)
			{
				Player p;
				if (!list.TryGetValue(playerId, out p)) list[playerId] = p = new Player(playerId);
				return p;
			}
		}
	}

	public class Player
	{
		public readonly int id;
		internal Player(int id) { this.id = id; }
		public bool GetButton(string action) { return id == 0 && (Input.actHeld.Contains(action) || Input.actDown.Contains(action)); }
		public bool GetButtonDown(string action) { return id == 0 && Input.actDown.Contains(action); }
	}
}
