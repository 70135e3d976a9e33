// Stand-in for Unity's uGUI: UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Engine helper objects that Instantiate copies with their own rule, given the clone's object map.
	internal interface IMapClone
	{
		object CloneWith(Dictionary<Object, Object> map);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent : IMapClone
	{
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }

		// Listeners added at run time are not copied by Instantiate, as in Unity: the copy starts with none.
		object IMapClone.CloneWith(Dictionary<Object, Object> map) { return Activator.CreateInstance(GetType()); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : Behaviour { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Image : Graphic
	{
		Sprite m_Sprite, m_OverrideSprite;
		float m_FillAmount = 1;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public struct ColorBlock
	{
		public Color normalColor;
		public static ColorBlock defaultColorBlock { get { ColorBlock c; c.normalColor = Color.white; return c; } }
	}

	public class Selectable : UIBehaviour
	{
		bool m_Interactable = true;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		public static Selectable current { get; private set; }   // the last one selected (EventSystem.current's selection in Unity)

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

		public virtual void Select() { current = this; }

		public Selectable FindSelectableOnUp() { return FindSelectable(Vector3.up); }
		public Selectable FindSelectableOnDown() { return FindSelectable(Vector3.down); }
		public Selectable FindSelectableOnLeft() { return FindSelectable(Vector3.left); }
		public Selectable FindSelectableOnRight() { return FindSelectable(Vector3.right); }

		// Unity's automatic navigation: the interactable selectable best placed in that direction (ahead, near, in line).
		Selectable FindSelectable(Vector3 dir)
		{
			Vector3 pos = transform.position;
			Selectable best = null;
			float bestScore = 0;
			foreach (GameObject g in Host.All())
				foreach (Selectable s in g.GetComponents<Selectable>())
				{
					if (s == this || !s.interactable || !s.isActiveAndEnabled) continue;
					Vector3 v = s.transform.position - pos;
					float dot = Vector3.Dot(dir, v);
					if (dot <= 0) continue;
					float score = dot / v.sqrMagnitude;
					if (score > bestScore) { bestScore = score; best = s; }
				}
			return best;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}
}
