// Stand-in for UnityEngine's rendering, animation and audio components and assets (nothing is drawn or heard: the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { name = "Default-Material"; }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class Texture : Object
	{
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
	}
	public class Sprite : Object
	{
	}
	public class Font : Object { }
	public class AudioClip : Object
	{
	}
	public class AnimationClip : Object
	{
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _materials = { new Material() };
		[NonSerialized] bool _own;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		// like Unity, reading material(s) gives this renderer its own copies
		public Material[] materials
		{
			get
			{
				if (!_own)
				{
					Material[] m = new Material[_materials.Length];
					for (int i = 0; i < m.Length; i++) m[i] = _materials[i] == null ? new Material() : new Material(_materials[i]);
					_materials = m;
					_own = true;
				}
				return (Material[])_materials.Clone();
			}
			set { _materials = value; _own = true; }
		}
		public Material material { get { return materials[0]; } set { _materials[0] = value; _own = true; } }
		public Bounds bounds { get { return new Bounds(transform.position, Collider.Abs(transform.lossyScale)); } }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class AnimationState
	{
		public string name;
		public float length = 1, speed = 1, normalizedTime, time;
		public bool enabled;
		public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }
	}

	public class Animation : Behaviour
	{
		[NonSerialized] public string lastPlayed;
		[NonSerialized] bool _playing;
		[NonSerialized] Dictionary<string, AnimationState> _states;
		public bool Play(string animation)
		{
			lastPlayed = animation;
			_playing = true;
			AnimationState s = this[animation];
			s.enabled = true;
			s.time = 0;
			s.normalizedTime = 0;
			return true;
		}
		public void Stop() { _playing = false; }
		public AnimationState this[string name]
		{
			get
			{
				if (_states == null) _states = new Dictionary<string, AnimationState>();
				AnimationState s;
				if (!_states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.name = name;
					_states[name] = s;
				}
				return s;
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		[NonSerialized] public string lastPlayed;
		[NonSerialized] bool _playing;
		public bool isPlaying { get { return _playing; } }
		public void Play()
		{
			_playing = clip != null;
			if (clip != null) lastPlayed = clip.name;
		}
		public void Stop() { _playing = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) lastPlayed = c.name; }
	}
}
