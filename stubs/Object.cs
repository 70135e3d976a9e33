// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour, MonoBehaviour and Transform (the Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		[NonSerialized] string _name = "";
		[NonSerialized] internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o)
		{
			if (o != null && !(o is Object)) return false;
			return this == (Object)o;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o) { World.Destroy(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, true, position, rotation); }
	}

	public sealed class GameObject : Object
	{
		internal Transform _transform;
		internal List<Component> comps = new List<Component>();
		internal bool _active = true, inScene, placeholder;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			_transform = new Transform();
			_transform._go = this;
			comps.Add(_transform);
			if (scene) World.AddObject(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return inScene && ActiveChain; } }
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
					if (!t._go._active) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			_active = value;
			if (!was && activeInHierarchy) World.AwakeHierarchy(this, true);	// as in Unity, at once, even between frames
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			comps.Add(c);
			// the editor serializes a script's public strings as "", never null
			if (!IsEngineType(type))
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
			if (inScene)
			{
				World.AddBehaviour(c as MonoBehaviour);
				if (activeInHierarchy) World.DoAwake(c as MonoBehaviour);
			}
			return c;
		}

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(GameObject).Assembly; }
		internal Component Own(Type t)
		{
			foreach (Component c in comps)
				if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		internal Component OwnOrBlank(Type t)
		{
			Component c = Own(t);
			if (c == null && placeholder && IsEngineType(t) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				c = AddComponent(t);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)OwnOrBlank(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in comps)
				if (!c.destroyed && c is T) r.Add((T)(object)c);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			Component c = FindInChildren(typeof(T));
			if (c == null && placeholder) c = OwnOrBlank(typeof(T));
			return (T)(object)c;
		}
		Component FindInChildren(Type t)
		{
			if (!_active) return null;
			Component c = Own(t);
			if (c != null) return c;
			foreach (Transform ch in _transform._children)
			{
				c = ch._go.FindInChildren(t);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			Collect(r, includeInactive);
			return r.ToArray();
		}
		void Collect<T>(List<T> r, bool inactive)
		{
			if (!inactive && !_active) return;
			foreach (Component c in comps)
				if (!c.destroyed && c is T) r.Add((T)(object)c);
			foreach (Transform ch in _transform._children) ch._go.Collect(r, inactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				Component c = t._go.Own(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public static GameObject Find(string name) { return World.Find(name); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _go;
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go._transform; } }
		public override string name { get { return _go.name; } set { _go.name = value; } }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isActiveAndEnabled { get { return _enabled && _go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		public static void print(object message) { Debug.Log(message); }
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 _lpos, _lscale = Vector3.one;
		Quaternion _lrot = Quaternion.identity;
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get { return _lpos; } set { _lpos = value; } }
		public Quaternion localRotation { get { return _lrot; } set { _lrot = value; } }
		public Vector3 localScale { get { return _lscale; } set { _lscale = value; } }
		public Vector3 localEulerAngles { get { return _lrot.eulerAngles; } set { _lrot = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? _lscale : Vector3.Scale(_parent.lossyScale, _lscale); } }

		public Vector3 position
		{
			get { return _parent == null ? _lpos : _parent.TransformPoint(_lpos); }
			set { _lpos = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _lrot : _parent.rotation * _lrot; }
			set { _lrot = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}

		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 wp = position, ls = lossyScale;
			Quaternion wr = rotation;
			if (_parent != null) _parent._children.Remove(this);
			_parent = p;
			if (p != null) p._children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p != null)
				{
					Vector3 s = p.lossyScale;
					_lscale = new Vector3(s.x == 0 ? 0 : ls.x / s.x, s.y == 0 ? 0 : ls.y / s.y, s.z == 0 ? 0 : ls.z / s.z);
				}
				else _lscale = ls;
			}
			if (p != null && p._go.inScene != _go.inScene) World.SetInScene(_go, p._go.inScene);
		}
		internal void AttachRaw(Transform p)
		{
			_parent = p;
			p._children.Add(this);
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int i) { return _children[i]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t._parent)
				if (t == p) return true;
			return false;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part == "") continue;
				Transform found = null;
				foreach (Transform c in t._children)
					if (!c.destroyed && c._go.name == part) { found = c; break; }
				if (found == null)
				{
					GameObject g = new GameObject(part, false);
					g.placeholder = true;
					g._transform.AttachRaw(t);
					if (t._go.inScene) World.SetInScene(g, true);
					found = g._transform;
				}
				t = found;
			}
			return t;
		}
	}

	static class Cloner
	{
		internal static Object Instantiate(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			Component comp = original as Component;
			if (comp != null) src = comp._go;
			if (src == null)
			{
				Object a = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, a, new Dictionary<Object, Object>());
				a.name = original.name + "(Clone)";
				return a;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject clone = Build(src, map, made);
			clone.name = src.name + "(Clone)";
			Transform ct = clone._transform;
			if (place) { ct.localPosition = pos; ct.localRotation = rot; }
			else { ct.localPosition = src._transform.position; ct.localRotation = src._transform.rotation; }
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			foreach (GameObject g in made) World.SetInScene(g, true, false);
			World.AwakeHierarchy(clone, true);
			return comp != null ? map[comp] : clone;
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject g = new GameObject(src.name, false);
			made.Add(g);
			g._active = src._active;
			g.placeholder = src.placeholder;
			g.layer = src.layer;
			map[src] = g;
			Transform st = src._transform, gt = g._transform;
			map[st] = gt;
			gt.localPosition = st.localPosition;
			gt.localRotation = st.localRotation;
			gt.localScale = st.localScale;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in st._children)
			{
				if (ch.destroyed) continue;
				Build(ch._go, map, made)._transform.AttachRaw(gt);
			}
			return g;
		}

		static readonly object Skip = new object();

		internal static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engine = GameObject.IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = Copy(f.GetValue(src), map, engine);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, bool engine)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object r;
				return map.TryGetValue(o, out r) ? r : o;
			}
			Array arr = v as Array;
			if (arr != null)
			{
				Array n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e = Copy(arr.GetValue(i), map, engine);
					n.SetValue(e == Skip ? null : e, i);
				}
				return n;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v)
				{
					object c = Copy(e, map, engine);
					n.Add(c == Skip ? null : c);
				}
				return n;
			}
			if (engine)
			{
				IMapClone mc = v as IMapClone;
				if (mc != null) return mc.CloneWith(map);
				ICloneable cl = v as ICloneable;
				return cl != null ? cl.Clone() : v;
			}
			// a game script's field: Unity keeps its own [Serializable] classes, not .NET's or the engine's collections
			if ((vt.Attributes & TypeAttributes.Serializable) != 0 && vt.Assembly != typeof(object).Assembly && !GameObject.IsEngineType(vt)) return v;
			return Skip;
		}
	}
}
