// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event): the Unity engine is not available here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { Repaint = 7, Layout = 8 }

	public class Event
	{
		public EventType type;
		public static Event current = new Event { type = EventType.Layout };
	}

	public enum TextAnchor { UpperCenter = 1 }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	public class GUISkin : Object
	{
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool changed, enabled = true;
		public static GUISkin skin;
		internal static string pendingType, typing;
		internal static Vector2? click;
		public static List<string> drawn = new List<string>();   // what the last Repaint pass drew: "Button \"text\" at (rect)" (the example prints the lobby from it)
		static bool repaint { get { return Event.current.type == EventType.Repaint; } }

		internal static void Reset()
		{
			color = backgroundColor = contentColor = Color.white;
			changed = false; enabled = true; skin = null; pendingType = typing = null; click = null;
			drawn.Clear();
			GUILayout.Reset();
		}

		internal static void RunOnGUI(List<MonoBehaviour> bs)
		{
			typing = pendingType;
			pendingType = null;
			drawn.Clear();
			foreach (EventType t in new[] { EventType.Layout, EventType.Repaint })
			{
				click = Input.click;
				foreach (MonoBehaviour b in bs)
				{
					if (!World.Has(b, "OnGUI", 0)) continue;
					Event.current = new Event { type = t };
					changed = false;
					GUILayout.Reset();
					World.Message(b, "OnGUI");
				}
			}
			Event.current = new Event { type = EventType.Layout };
			typing = null;
			click = null;
		}

		// the absolute position of a rect given in the current group's coordinates
		internal static Rect Abs(Rect r) { Vector2 o = GUILayout.Origin; return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
		static void Draw(string what, Rect r, string text)
		{
			if (repaint) { Rect a = Abs(r); drawn.Add(what + " \"" + text + "\" at " + a); }
		}
		internal static bool Hit(Rect r)
		{
			if (!repaint || click == null || !enabled) return false;
			if (!Abs(r).Contains(click.Value)) return false;
			click = null;
			return true;
		}

		public static bool Button(Rect position, string text) { Draw("Button", position, text); return Hit(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, Texture image) { Draw("Button", position, image == null ? "" : image.name); return Hit(position); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, image); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void FocusControl(string name) { }
		public static string TextField(Rect position, string text, GUIStyle style) { return Field(position, text, "TextField"); }
		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Field(position, password, "PasswordField"); }
		static string Field(Rect position, string text, string what)
		{
			if (repaint && typing != null)
			{
				text = typing;
				typing = null;
				changed = true;
			}
			Draw(what, position, text);
			return text;
		}
	}

	public static class GUILayout
	{
		const float LineHeight = 50;
		class Group { public Vector2 origin; public Rect area; public float y; public bool horizontal; public float rowH; }
		static Stack<Group> groups = new Stack<Group>();
		internal static Rect last;

		internal static void Reset() { groups.Clear(); last = new Rect(0, 0, 1, 1); }
		internal static Vector2 Origin { get { return groups.Count == 0 ? Vector2.zero : groups.Peek().origin; } }

		static Rect Next(float height)
		{
			if (groups.Count == 0) groups.Push(new Group { area = new Rect(0, 0, Screen.width, Screen.height) });
			Group g = groups.Peek();
			Rect r;
			if (g.horizontal)
			{
				r = new Rect(0, g.y, g.area.width, height);
				g.rowH = Math.Max(g.rowH, height);
			}
			else
			{
				r = new Rect(0, g.y, g.area.width, height);
				g.y += height;
			}
			last = r;
			return r;
		}

		public static void BeginArea(Rect screenRect)
		{
			Vector2 o = Origin;
			groups.Push(new Group { origin = new Vector2(o.x + screenRect.x, o.y + screenRect.y), area = screenRect });
		}
		public static void EndArea() { if (groups.Count > 0) groups.Pop(); }
		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			if (groups.Count == 0) Next(0);
			Group g = groups.Peek();
			g.horizontal = true;
			g.rowH = 0;
		}
		public static void EndHorizontal()
		{
			if (groups.Count == 0) return;
			Group g = groups.Peek();
			g.horizontal = false;
			g.y += g.rowH;
		}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Rect r = Next(0);
			Vector2 o = Origin;
			Group parent = groups.Peek();
			groups.Push(new Group { origin = new Vector2(o.x + r.x - scrollPosition.x, o.y + r.y - scrollPosition.y), area = new Rect(0, 0, parent.area.width, parent.area.height - r.y) });
			return scrollPosition;
		}
		public static void EndScrollView() { if (groups.Count > 1) groups.Pop(); }
		public static void Space(float pixels) { Next(pixels); }
		public static void Label(string text, params GUILayoutOption[] options) { Label(text, (GUIStyle)null, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Rect r = Next(LineHeight);
			if (Event.current.type == EventType.Repaint) GUI.drawn.Add("Label \"" + text + "\" at " + GUI.Abs(r));
		}
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUILayout.last; }
	}
}
